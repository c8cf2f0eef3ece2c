using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;

namespace Y3.UI
{
    /// <summary>A Text that shows a TextData text: setting TextDataId shows the ID's text, Format fills its places.</summary>
    public class ExText : Text
    {
        [SerializeField]
        TextData.IDs textDataId;

        public TextData.IDs TextDataId
        {
            get { return textDataId; }
            set
            {
                textDataId = value;
                text = TextData.Get(value).text;
            }
        }

        public void Format(params object[] args) => text = TextData.Format(textDataId, args);

        protected override void Awake()
        {
            base.Awake();
            if (textDataId != TextData.IDs.None) text = TextData.Get(textDataId).text;
        }
    }
}
