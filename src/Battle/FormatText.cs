/*
 * Writes a serialized composite format string, filled with the given arguments, into the Text
 * component on this object.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Battle
{
    namespace BattleResult.UI
    {
        public class FormatText : MonoBehaviour
        {
            [SerializeField]
            private string formatStr = string.Empty;

            private Text textObj;
            public void Format(params object[] args)
            {
                // The Text is looked up once and cached; e.g. a format "{0}/{1}" with 60 and 200
                // gives "60/200".
                if (textObj == null) { textObj = GetComponent<Text>(); }
                textObj.text = string.Format(formatStr, args);
            }
        }
    }
}
