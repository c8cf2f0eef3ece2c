/*
 * Holds the left, center and right zones, sends each area skill to the zone named by its area
 * type, and passes show, hide and remove calls to all three zones.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class BattleAbilityAreaController : MonoBehaviour
    {
        [SerializeField]
        BattleAbilityArea leftArea;
        [SerializeField]
        BattleAbilityArea centerArea;
        [SerializeField]
        BattleAbilityArea rightArea;

        /// <summary>
        /// Stays null until Initialize is called on an instance.
        /// </summary>
        public static BattleAbilityAreaController Instance { get; private set; }

        public void Initialize()
        {
            Instance = this;
        }

        /// <summary>
        /// Area types other than LEFT, CENTER and RIGHT are ignored.
        /// </summary>
        public void SetAreaSkill(bool isPlayer,int ownerId,bool isFront,AreaSkillInfo area) {
            switch(area.areaType) {
                case AreaSkillInfo.AreaType.LEFT:
                    leftArea.SetAreaSkillPart(isPlayer,ownerId,isFront,area);
                break;

                case AreaSkillInfo.AreaType.CENTER:
                    centerArea.SetAreaSkillPart(isPlayer,ownerId,isFront,area);
                break;

                case AreaSkillInfo.AreaType.RIGHT:
                    rightArea.SetAreaSkillPart(isPlayer,ownerId,isFront,area);
                break;
            }
        }

        public void ShowBattleArea(bool isPlayer,int pairId) {
            leftArea.Show(isPlayer,pairId);
            centerArea.Show(isPlayer,pairId);
            rightArea.Show(isPlayer,pairId);
        }

        public void HideBattleArea() {
            leftArea.Hide();
            centerArea.Hide();
            rightArea.Hide();
        }

        /// <summary>
        /// Clears the owner's parts in all three zones, since one owner may have registered parts
        /// in several of them.
        /// </summary>
        public void RemoveArea(bool isPlayer,int ownerId) {
            leftArea.Remove(isPlayer,ownerId);
            centerArea.Remove(isPlayer,ownerId);
            rightArea.Remove(isPlayer,ownerId);
        }
    }
}
