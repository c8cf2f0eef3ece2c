/*
 * Holds the shared sprites and sprite arrays assigned in an asset named ResourceUtilStore under
 * Resources, exposed through a lazily created singleton. Instance works on a copy made with
 * Instantiate. Unload destroys that copy and clears the field, so the next access loads and copies
 * the asset again.
 */
using UnityEngine;
using Y3.Data;

namespace Y3.Utils
{
    /// <summary>
    /// ResourceUtil用スクリプトブルオブジェクト
    /// </summary>
    public class ResourceUtilStore : ScriptableObject
    {
        public Sprite billingIcon;
        public Sprite gameCoinIcon;
        public Sprite braveCoinIcon;
        public Sprite staminaItemIcon;
        public Sprite friendPointIcon;
        public Sprite notFondTexture;
        public Sprite adventureIcon;
        public Sprite cardBackGroundIcon;

        public Sprite billingShopItemBg;
        public Sprite gameCoinShopItemBg;
        public Sprite braveCoinShopItemBg;

        public Sprite[] cardDetailBg;
        public Sprite[] rarityIcons;
        public Sprite[] elementIcons;
        public Sprite[] element_M_Icons;
        public Sprite[] element_S_Icons;
        public Sprite[] element_CS_Icons;

        private static ResourceUtilStore instance;
        public static ResourceUtilStore Instance
        {
            get
            {
                if (instance == null)
                {
                    var m_Asset = UnityEngine.Resources.Load<ResourceUtilStore>("ResourceUtilStore");
                    instance = ScriptableObject.Instantiate(m_Asset);
                    m_Asset = null;
                }

                return instance;
            }
        }

        public static void Unload()
        {
            // Unity's bool conversion is false for both null and an already destroyed object, so a
            // second Unload does nothing.
            if (instance)
            {
                ScriptableObject.Destroy(instance);
                instance = null;
            }
        }
    }

}
