/*
 * Holds constant values for the battle-win sequence: a time scale, a slow duration and a result
 * wait.
 */
namespace Battle.BattleMain
{
    public class BattleWinAnimationInfo
    {
        public const float bossKillTimeScale = 0.1f;
        public const float bossKillSlowTime = 4f;
        public const float showResultWaitTime = 0f;
    }
}
