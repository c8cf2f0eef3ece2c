/*
 * Shows one unit on the battle result screen. Setup writes the name looked up from the card's
 * character type and puts a fixed string in the level label.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Battle.BattleMain;
namespace Battle.BattleResult
{
	public class UnitResult : MonoBehaviour {
	   [SerializeField]
        private Image unitIcon;

        [SerializeField]
        private Text unitName;

        [SerializeField]
        private Image expBar;

        [SerializeField]
        private Text unitLv;
		public void Setup(BattleCardData info){
			unitName.text = BattleConstants.CharaName(info.base_info.character_type);
			unitLv.text = "XX";
		}
		
		
	}
}
