/*
 * Types out a message one character at a time: SetText resets the timing and stores the callbacks,
 * Update reveals a growing prefix of the rich text each frame and fires onComplete once all is
 * shown, and OnTap either skips to the full text or fires onFinish. In auto mode a coroutine fires
 * onFinish after a pause and after the voice ends. A font queued with SetNextFont takes effect on
 * the next SetText.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.UI
{
	/// テキストボックス
	/// エフェクトありのテキスト表示。
	public class WindowTextView : MonoBehaviour
	{

		[SerializeField]
		Text uiText;

		// デバッグ用
		[SerializeField]
		RichText currentText = new RichText(string.Empty);

		private Font nextFont;

		private Font oldFont;

		private float timeUntilDisplay = 0;
		/// <summary>
		/// Holds the Time.time at which the current text started revealing.
		/// </summary>
		private float timeElapsed = 1;
		private int lastUpdateCharacter = -1;

		public bool Finished
		{
			get { return finished; }
		}

		private bool finished = false;

		// 音声
		private VoiceData voiceData = null;
        private Action onComplete = null;
        private Action onFinish = null;

        private Coroutine autoNextCoroutine;

        public void SetText(string text, Action onComplete, Action onFinish, VoiceData voice = null)
		{
			this.currentText = new RichText(text);

			// Total reveal time, e.g. 40 characters at 0.05 seconds each gives 2 seconds.
			this.timeUntilDisplay = this.currentText.Length * ScenarioConfig.Instance.intervalForCharacterDisplay;
			this.timeElapsed = Time.time;
			this.lastUpdateCharacter = -1;

            this.onComplete = onComplete;
            this.onFinish = onFinish;

			finished = false;
			uiText.text = "";

			//テキストの設定を変更する
			this.uiText.lineSpacing = ScenarioConfig.Instance.messageLineSpacing;

			this.voiceData = voice;

			string messageFontName = ScenarioConfig.Instance.detaultMessageFont;
			if (!string.IsNullOrEmpty(messageFontName))
			{
				Font loadedFont = DataLoader.LoadFont(messageFontName);
				if (loadedFont != null)
				{
					this.uiText.font = loadedFont;
				}
			}

			//変更を検査してセット
			if (this.nextFont != null) {
				this.oldFont = this.uiText.font;
				this.uiText.font = this.nextFont;
				this.nextFont = null;
			}
		}

		public bool IsCompleteDisplayText
		{
			get
			{
				return Time.time > timeElapsed + timeUntilDisplay;
			}
		}

		private bool IsCompletePlayVoice()
		{
			// A missing voice, or one whose name starts with "null", counts as finished so auto
			// mode does not wait for it.
			if (voiceData == null || voiceData.Name.IndexOf("null") == 0) { return true; }
			return voiceData.Finished;
		}

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			if (finished) return;

			// intにキャストすることで、小数点以下を切り捨て
			int displayCharacterCount = (int)(Mathf.Clamp01((Time.time - timeElapsed) / timeUntilDisplay) * currentText.Length);

			if (displayCharacterCount != lastUpdateCharacter)
			{
				uiText.text = currentText.Length == 0
					? string.Empty
					: currentText.Substring(0, displayCharacterCount);

				lastUpdateCharacter = displayCharacterCount;
			}

			// Check if complete display text.
			if (this.IsCompleteDisplayText)
			{
                // Setting finished first stops further Update work, so onComplete and the auto
                // coroutine are started only once per text.
                finished = true;
				OnComplete();

                if(ScenarioConfig.Instance.auto)
                {
                    StartAutoNextCoroutine();
                }
			}
		}

        // テキスト入力時に呼ぶメソッド
        public void OnTap()
        {
            if (!this.IsCompleteDisplayText)
            {
                // Zeroing the duration makes the reveal fraction clamp to 1, so the next Update
                // shows the whole text.
                timeUntilDisplay = 0;
            }
            else
            {
                OnFinish();
            }
        }

        void OnComplete()
        {
            if(onComplete != null)
            {
                onComplete();
                // Cleared after the call so each callback fires at most once per SetText.
                onComplete = null;
            }
        }

        void OnFinish()
        {
            if (onFinish != null)
            {
                onFinish();
                onFinish = null;
            }
        }

        IEnumerator AutoNext()
        {
            // 余韻をもたせる
            yield return new WaitForSeconds(ScenarioConfig.Instance.intervalForAutoWait);

            while (!this.IsCompletePlayVoice())
            {
                yield return null;
            }

            OnFinish();
        }

		public void SetNextFont(Font font)
		{
			this.nextFont = font;
		}

		public void ResetFont()
		{
			// Only queues the earlier font; it is applied by the next SetText.
			this.nextFont = this.oldFont;
		}

        public void StartAutoNextCoroutine()
        {
            // The previous handle is overwritten, so StopAutoNextCoroutine stops only the latest
            // coroutine.
            this.autoNextCoroutine = StartCoroutine(AutoNext());
        }

        public void StopAutoNextCoroutine()
        {
            if (this.autoNextCoroutine != null)
            {
                StopCoroutine(this.autoNextCoroutine);
                this.autoNextCoroutine = null;
            }
        }
    }
}
