/*
 * Shared scenario constants; DEFAULT_EASE is the same ease name that SpriteEntity passes to
 * TweenUtil.GetEase.
 */
namespace biscuit.Scenario
{
    public class ScenarioConstant
    {
        public const string PANE_NAME_DEFAULT = "__DEFAULT_PANE__";
        public const int PANE_ORDER_OFFSET = 3;
        public const int PANE_ORDER_BASE = 80;

        public const string DEFAULT_EASE = "linear";
    }
}
