using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
    /// <summary>Which buttons a contents dialog shows: a red or a green confirm button beside the gray one, or the gray one alone.</summary>
    public enum ButtonDisplayMode { RedGray, GreenGray, Gray }

    /// <summary>What a contents dialog shows: a title, a text above and one below a copy of the contents.</summary>
    public class ContentsDialogData
    {
        public string Title { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public Component Contents { get; set; }
        public ButtonDisplayMode ButtonDisplayMode { get; set; } = ButtonDisplayMode.GreenGray;
    }

    /// <summary>
    /// The "base" of the ConfirmContents dialog: a title, texts around a copy of a cell, and its buttons. The
    /// red and green buttons confirm the dialog (its success), the gray one closes it.
    /// </summary>
    public class ConfirmContentsDialog : MonoBehaviour, ModalBase
    {
        [SerializeField] Text title;
        [SerializeField] Text topText;
        [SerializeField] Text bottomText;
        [SerializeField] RectTransform contentsRoot;
        [SerializeField] Image background;
        [SerializeField] Button greenButton;
        [SerializeField] Button redButton;
        [SerializeField] Button grayButton;

        public Button GreenButton { get { return greenButton; } }

        /// <summary>The dark look of the dialog, for a quick confirmation laid over a scene.</summary>
        public bool IsBlackMode
        {
            get { return background.color == Color.black; }
            set { background.color = value ? Color.black : Color.white; }
        }

        void Awake()
        {
            Part(greenButton, ModalComponent.ComponentDissmissEnum.Success);
            Part(redButton, ModalComponent.ComponentDissmissEnum.Success);
            Part(grayButton, ModalComponent.ComponentDissmissEnum.Cancel);
        }

        static void Part(Button button, ModalComponent.ComponentDissmissEnum dismiss)
        {
            if (button == null || button.GetComponents<ModalComponent>().Length > 0) return;
            var part = button.gameObject.AddComponent<ModalComponent>();
            part.ComponentName = button.name;
            part.ComponentDismiss = dismiss;
        }

        public void SetData(ContentsDialogData data)
        {
            title.text = data.Title;
            topText.text = data.TopText;
            bottomText.text = data.BottomText;
            if (data.Contents != null) Instantiate(data.Contents.gameObject, contentsRoot, false).SetActive(true);
            greenButton.gameObject.SetActive(data.ButtonDisplayMode == ButtonDisplayMode.GreenGray);
            redButton.gameObject.SetActive(data.ButtonDisplayMode == ButtonDisplayMode.RedGray);
        }
    }
}
