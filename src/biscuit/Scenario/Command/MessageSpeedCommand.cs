/*
 * Sets the character display interval in the ScenarioConfig singleton, with a default of 0.05.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// メッセージ表示速度設定コマンド
	/// </summary>
	public class MessageSpeedCommand : ScenarioBaseCommand {
		public MessageSpeedCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageSpeedCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float speed = args.Float (0, 0.05f);
			// The value is clamped to the range 0.001 to 1.0; e.g. 0 becomes 0.001 and 2 becomes
			// 1.0.
			speed = UnityEngine.Mathf.Clamp (speed, 0.001f, 1.0f);
			biscuit.Utils.SingletonMonoBehaviour<ScenarioConfig>.Instance.intervalForCharacterDisplay = speed;
		}//Execute
	}//MessageSpeedCommand
}//namespace biscuit.Scenario.Command
