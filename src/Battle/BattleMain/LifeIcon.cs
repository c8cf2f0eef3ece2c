/*
 * Shows one sprite chosen by attribute type: ChangeIcon finds the first entry in the serialized
 * icons list whose type matches and puts its sprite on the Image cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
namespace Battle.BattleMain
{
    public class LifeIcon : MonoBehaviour
    {
        public List<LifeIconSet> icons;

        [System.Serializable]
        public class LifeIconSet
        {
            public AttributeType attType;
            public Sprite sprite;
        }

        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
        }


        public void ChangeIcon(AttributeType attType)
        {
            LifeIconSet iconSet = icons.Where(e => e.attType == attType).FirstOrDefault();
            // With no matching entry the Image is hidden and its sprite is left unchanged.
            if (iconSet == null)
            {
                image.enabled = false;
                return;
            }
            if (image == null)
            {
                // Caches the Image if ChangeIcon runs before Awake has.
                Awake();
            }
            image.sprite = iconSet.sprite;


        }
    }
}
