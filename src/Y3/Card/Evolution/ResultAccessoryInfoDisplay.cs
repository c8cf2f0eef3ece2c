/*
 * Accessory panel for the result screen: runs the base display, then adds name, rarity and skill
 * id labels from the same master.
 */
using Y3.Card.Evolution;
using Y3.Data;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Card.Evolution;

namespace Y3.Card.Evolution
{
    public class ResultAccessoryInfoDisplay : AccessoryInfoDisplay
    {
        [SerializeField] Text nameLabel;
        [SerializeField] Text rarityLabel;
        [SerializeField] Text skillLabel;
        public override void SetData(MasterAccessoryData accessoryMaster)
        {
            base.SetData(accessoryMaster);
            nameLabel.text = accessoryMaster.name;
            rarityLabel.text = string.Format("rarity : {0}", accessoryMaster.rarity);
            skillLabel.text = string.Format("skillID : {0}", accessoryMaster.skill_id);
        }
    }
}
