using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
    /// <summary>An outline drawn all around a text (a Shadow in every direction), in EffectColor.</summary>
    public class CircleOutline : Shadow
    {
        public Color EffectColor
        {
            get { return effectColor; }
            set { effectColor = value; }
        }
    }
}
