/*
 * Holds constant motion and eye-state names as shared string parameters.
 */
namespace biscuit.Scenario.Common
{
	//nanikaに使われるパラメータ
	public class ActorMotionName
	{
		public const string Idle		= "mtn_idle";
		public const string EyeOpen		= "開き";
		public const string EyeClose	= "閉じ";
	}
}
