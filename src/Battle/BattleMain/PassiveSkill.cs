/*
 * Holds one passive skill's data and carries it out. Activate may play a cut-in for player
 * characters, then runs each skill part in order. Each part picks its targets starting from the
 * list the previous part returned, and optionally drops any target whose ID is in an ignore list.
 * PlayCutin creates the cut-in effect under the UI canvas and fills it with an accessory image or
 * the character's SD image, plus the skill name and level.
 */
using biscuit.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3;
using Y3.Data;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
    public class PassiveSkill
    {
        public PassiveSkill(PassiveSkillInfo info)
        {
            this.info = info;
        }

        public PassiveSkillInfo info { get; private set; }

        public void Activate(BattleObject pc, List<int> ignoreTargetIds = null)
        {
            Debug.Log("info.parts:" + info.parts.Count);
            Debug.Log("Passive Play:passiveSkillId=" + info.passiveSkillId + "cutinType" + info.cutinType);
            // The cut-in plays only when the type is ON and the user is a PlayerChara.
            switch (info.cutinType)
            {
                case PassiveSkillListInfo.CutIn.ON:
                    if (pc is PlayerChara)
                    {
                        PlayCutin(pc);
                    }
                    break;
                case PassiveSkillListInfo.CutIn.OFF:
                    break;
            }
            // Starts as null for the first part. After each part it holds the list PartActivateNew
            // returned, which the next part's GetTargets receives.
            List<BattleObject> targets = null;
            foreach (var part in info.parts)
            {
                Debug.LogWarning("skillPart:" + part.targetSameSide);

                targets = SkillPart.GetTargets(pc, part, targets);
                if (ignoreTargetIds != null)
                {
                    var rmList = new List<BattleObject>();
                    // Pairs are matched by PairId and other targets by the Enemy's Unity instance
                    // ID, the same ID kinds that BattleAbilityArea.GetTargetIds returns.
                    foreach (var e in targets)
                    {
                        int id = 0;
                        if (e is PlayerPair)
                        {
                            id = (e as PlayerPair).PairId;
                        }
                        else
                        {
                            id = (e as Enemy).GetInstanceID();
                        }

                        if (ignoreTargetIds.Contains(id))
                        {
                            rmList.Add(e);
                        }
                    }

                    // Removal waits until after the loop, because removing from targets while
                    // enumerating it would throw.
                    rmList.ForEach((BattleObject e) => { targets.Remove(e); });
                }
                Debug.Log("targets:count=" + targets.Count + " partId=" + part.id);
                targets = SkillPart.PartActivateNew(pc, part, targets, info.skillLevel);
            }
        }

        private void PlayCutin(BattleObject pc)
        {
            Debug.Log("PlayCutin");
            // The prefab is instantiated under the UI canvas at the character's world position
            // with unit scale.
            GameObject baseObject = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Unit_022");
            GameObject cutin = GameObject.Instantiate(baseObject);
            cutin.transform.SetParent(FieldManager.Instance.uiCanvas.transform);
            cutin.transform.position = pc.transform.position;
            cutin.transform.localScale = Vector3.one;

            BattleUtil.PlaySoundRx(SEList.battle_se_089);
            
            Sprite image = null;
            
            // An accessory skill (masterId above 0) uses the accessory's image. Otherwise a player
            // character's SD image is looked up from its card's character id.
            if (info.masterId > 0)
            {
                var masterAccessoryData = MasterDataStore.GetAccessoryData(info.masterId);
                image = SingletonMonoBehaviour<GameResourceManager>.Instance.GetAccessoryBattleImage(masterAccessoryData.unique_id);
            }
            else if (pc is PlayerChara)
            {
                var charaObj = pc as PlayerChara;
                var cardData = MasterDataStore.GetCardData(charaObj.cardId);

                if (cardData == null)
                {
                    // Shows an error dialog and returns before the cut-in is initialized.
                    BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Battle PassiveSkill Card Data is null card_id::" + charaObj.cardId);
                    Debug.LogError("Card Data is null card_id:" + charaObj.cardId);
                    return;
                }
                else
                {
                    image = SingletonMonoBehaviour<GameResourceManager>.Instance.GetSDCharacterImage(cardData.character_id);
                    if (image == null)
                    {
                        BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Battle PassiveSkill Get SDCharaImage:image_id:" + charaObj.cardId);
                        Debug.LogError("Get SDCharaImage:image_id" + charaObj.cardId);
                        return;
                    }
                }
            }
            else if (pc is Enemy)
            {
                // Activate calls this method only for PlayerChara, so this branch is not reached
                // from there.
                Debug.Log("Enemy Cutin >>> ???");
                return;
            }

            Debug.Log("info:passiveSkillId=" + info.passiveSkillId + " name=" + info.name + " level=" + info.skillLevel);

            // Leader skills pass level 0 to the cut-in; other skills pass their own level.
            var skillLevel = info.isLeaderSkill ? 0 : info.skillLevel;
            cutin.GetComponent<BattleInlineCutInController>().Initialize(image, info.name, skillLevel);
        }

    }
}
