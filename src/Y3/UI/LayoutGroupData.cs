/*
 * Settings for a list's layout group: direction, spacing and four paddings, which BaseScrollRect
 * copies onto the container's layout group. Paddings start at zero and are set only through
 * Setpadding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.UI
{
    public class LayoutGroupData
    {
        public LayoutGroupData(LayoutGroupType type, int spacing = 0)
        {
            this.type = type;
            this.spacing = spacing;
        }

        private LayoutGroupType type;
        public LayoutGroupType Type { get { return type; } }
        private int spacing;
        public int Spacing { get { return spacing; } }

        private int paddingTop = 0;
        public int PaddingTop { get { return paddingTop; } }
        private int paddingBottom = 0;
        public int PaddingBottom { get { return paddingBottom; } }
        private int paddingLeft = 0;
        public int PaddingLeft { get { return paddingLeft; } }
        private int paddingRight = 0;
        public int PaddingRight { get { return paddingRight; } }

        /// <summary>
        /// Setpadding(10, 4) gives top = bottom = 10 and left = right = 4.
        /// </summary>
        public void Setpadding(int topBottom, int leftRight)
        {
            paddingTop = paddingBottom = topBottom;
            paddingLeft = paddingRight = leftRight;
        }

        public void Setpadding(int top, int bottom, int left, int right)
        {
            paddingTop = top;
            paddingBottom = bottom;
            paddingLeft = left;
            paddingRight = right;
        }
    }

}
