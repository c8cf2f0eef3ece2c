/*
 * Implements a battle-field pickup. OnInstantiate registers it with BattleItemManager. When a pair
 * collects it, UseFor applies an effect chosen by the integer id: a percentage heal, skill points,
 * experience, or debuff removal. UseFor then hands the visual controller to the pair's parent so
 * it can play its disappear animation, plays a sound and removes the item. Skill-point and
 * experience rewards are delayed: ViewDropExpPoint spawns a flying effect on the effect canvas,
 * and AnimatorEndCheck moves it to its target before calling the callback that grants the reward.
 * That coroutine runs on FieldManager, so it keeps going after this item's GameObject is
 * destroyed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Y3.Utils;
using Y3.Sound;
using Y3;

using DG.Tweening;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
    /// <summary>
    /// バトルアイテムの管理を行う。
    /// </summary>
    public class BattleItem : BattleObject
    {
        /// <summary>
        /// Members are numbered from 1, but UseFor switches on the raw integer id, not on these
        /// members.
        /// </summary>
        public enum BattleItemType { Attack = 1, Recovery, ChargeMax, ChargeUpperLimit, Hetatty, KinkyoDamageStop, Suppressor }

        /// <summary>
        /// バトルアイテムID
        /// </summary>
        public int battleItemId{ set ; get ; }

        /// <summary>
        /// 生成時の初期化。アイテムIDを設定する。
        /// </summary>
        /// <param name="obj">生成データ　[0]:アイテムID</param>
        public void OnInstantiate(System.Object[] obj)
        {
            // The item is registered before its id is set. Destroy later relies on this
            // registration, because it destroys the GameObject only when Remove on the manager
            // returns true.
            BattleItemManager.Instance.Add (this);
            // Element 0 must be a boxed int. An unboxing cast from any other boxed type, such as
            // long, throws.
            int type = (int)obj [0];
            battleItemId = type;
        }

        /// <summary>
        /// アイテムを取得した時
        /// </summary>
        /// <param name="pair">Pair.</param>
        public void UseFor(PlayerPair pair)
        {
            // For a dead pair the item is left untouched: it is not consumed, no sound plays and
            // it stays registered.
            if (pair.IsDead)
            {
                return;
            }
            // Ids 1 and 2 heal 30% and 50% of max HP, 3 and 4 give 10 and 30 skill points, 5 and 6
            // give 200 and 500 experience, and 7 clears debuffs. Any other id has no effect, but
            // the item is still consumed below.
            switch (battleItemId)
            {
                //回復アイテム回復処理
                case 1:
                    Heal(pair, 0.3f);
                    break;
                case 2:
                    Heal(pair, 0.5f);
                    break;
                case 3:
                    GetSP (pair, 10f);
                    break;
                case 4:
                    GetSP (pair, 30f);
                    break;
                case 5:
                    GetEXP (pair, 200f);
                    break;
                case 6:
                    GetEXP (pair, 500f);
                    break;
                case 7:
                    RecoverStatus (pair);
                    break;
                default:
                    break;
            }

            // The controller is moved out of this hierarchy before Destroy so that its disappear
            // animation is not destroyed along with the item.
            BattleItemController itemCtrl = GetComponentInChildren<BattleItemController>();
            if(itemCtrl!=null){
                itemCtrl.transform.SetParent (pair.transform.parent);
                itemCtrl.OnDisappear();
            }

            BattleUtil.PlaySoundRx (SEList.battle_se_038);
            // This calls the item's own Destroy method, which unregisters the item first, not
            // Object.Destroy directly.
            Destroy();
        }

        /// <summary>
        /// 回復アイテム回復処理
        /// </summary>
        /// <param name="pair">Pair.</param>
        /// <param name="par">Par.</param>
        void Heal(PlayerPair pair, float par)
        {
            // The amount comes from the pair's max HP but is applied only to the front character.
            // For example, MaxHp 1000 and par 0.3 give 300; the int cast truncates, so 0.3 × 333 =
            // 99.9 heals 99.
            var healAmount = (int)(pair.MaxHp * par);
            pair.CharaFront.Heal(healAmount);
        }

        /// <summary>
        /// SPアイテム獲得処理
        /// </summary>
        /// <param name="pair">Pair.</param>
        /// <param name="point">Point.</param>
        void GetSP(PlayerPair pair, float point)
        {
            // Skill points are added only when the flight effect reaches the SA gauge. If the pair
            // is no longer in PlayerManager.Pairs, ViewDropExpPoint returns without calling back,
            // and no points are granted.
            ViewDropExpPoint (point, (int)BattleItemExpInfo.ItemExpEffectType.SA, pair.PairId, () => {
                pair.AddSkillPoint(point);
            });
        }

        /// <summary>
        /// EXPアイテム獲得処理
        /// </summary>
        /// <param name="pair">Pair.</param>
        /// <param name="exp">Exp.</param>
        void GetEXP(PlayerPair pair, float exp)
        {
            // The amount is cast to int only for choosing the effect size; the message below
            // carries the original float.
            ViewDropExpPoint ((int)exp, (int)BattleItemExpInfo.ItemExpEffectType.DANEXP, pair.PairId, () => {
                var message = new ExtraMessage ();
                message.enemy = null;
                message.playerChara = pair.CharaFront;
                message.AddValue = exp;
                // Experience is granted by sending a PlayerPairExpGet telegram to the pair, with
                // no enemy attached, instead of by calling the pair directly.
                MessageDispatcher.SendMessage (this, pair, TelegramType.PlayerPairExpGet, message);
            });
        }

        /// <summary>
        /// STアイテム獲得処理
        /// </summary>
        /// <param name="pair">Pair.</param>
        void RecoverStatus(PlayerPair pair)
        {
            // Each debuff the status manager reports for the pair is removed, one by one.
            var statusList = pair.StatusMgr.GetDeBuffStatusist();
            foreach (var item in statusList)
            {
                pair.StatusMgr.RemoveBuffPart(item);
            }
        }

        /// <summary>
        /// バトルアイテム取得時削除処理
        /// </summary>
        public void Destroy()
        {
            if (BattleItemManager.Instance.Remove(this))
            {
                // The argument is a GameObject, so this resolves to UnityEngine.Object.Destroy,
                // not to the parameterless Destroy above.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// UPDATE
        /// </summary>
        /// <returns>The handle message.</returns>
        /// <param name="msg">Message.</param>
        public override bool HandleMessage(BattleObjectTelegram msg)
        {
            // Items react to no telegrams.
            return false;
        }

        /// <summary>
        /// アイテム獲得演出
        /// </summary>
        /// <param name="point">Point.</param>
        /// <param name="expType">Exp type.</param>
        /// <param name="pairID">Pair.</param>
        /// <param name="animeEndFunc">Anime end func.</param>
        public void ViewDropExpPoint(float point, int expType, int pairId, Action animeEndFunc) {

            // A non-positive effect type skips the animation, and the reward callback runs
            // synchronously.
            if (expType <= 0) {
                if (animeEndFunc != null) {
                    animeEndFunc ();
                }
                return;
            }

            var effectPath = string.Empty;
            // This path logs and returns without calling animeEndFunc, so the reward is dropped.
            if (!PlayerManager.Instance.Pairs.ContainsKey (pairId)) {
                Debug.Log ("Item Use Get Pair Is Dead");
                return;
            }
            var endPos = (Vector3)PlayerManager.Instance.Pairs [pairId].Position;

            switch (expType) {
                case (int)BattleItemExpInfo.ItemExpEffectType.DANEXP:
                    effectPath = "Effects/Prefabs/Battle_Common_Common_003";
                    // Experience flies to a point 2 units below the pair's position.
                    endPos.y = endPos.y - 2;
                    break;
                case (int)BattleItemExpInfo.ItemExpEffectType.SA:
                    effectPath = "Effects/Prefabs/Battle_Common_Common_004";
                    // Skill points fly to the SA gauge's current position on the battle UI, not to
                    // the pair.
                    endPos = BattleMainSceneController.GameController.battleUI.GetCurrentSAPosition ();
                    break;
                default:
                    break;
            }

            // An effect type with no prefab path gets no animation; the reward is granted at once.
            if (effectPath == string.Empty) {
                if (animeEndFunc != null) {
                    animeEndFunc ();
                }
                return;
            }

            // The effect sits at local zero under this empty parent, which starts at the item's
            // position. The tween moves the parent, so the effect's own local animation is
            // unaffected.
            var parentObj = new GameObject ();
            parentObj.transform.SetParent (FieldManager.Instance.effectCanvas.transform);
            parentObj.transform.position = this.transform.position;

            var obj = Y3.EffectCreator.Create (effectPath);
            obj.transform.SetParent (parentObj.transform);
            obj.transform.localPosition = Vector3.zero;

            switch (expType) {
                case (int)BattleItemExpInfo.ItemExpEffectType.DANEXP:
                    // Size rank from the amount: up to 40 → 1, up to 100 → 2, up to 200 → 3, up to
                    // 400 → 4, otherwise 5. The 200 item gives rank 3 and the 500 item gives rank
                    // 5.
                    var sizeRank = 1;
                    if (point <= 40f) {
                        sizeRank = 1;
                    }
                    else if (point <= 100f)
                    {
                        sizeRank = 2;
                    }
                    else if (point <= 200f)
                    {
                        sizeRank = 3;
                    }
                    else if (point <= 400f)
                    {
                        sizeRank = 4;
                    }
                    else
                    {
                        sizeRank = 5;
                    }
                    obj.GetComponent<DanExpDropController>().Initialize(sizeRank);
                    break;
                case (int)BattleItemExpInfo.ItemExpEffectType.SA:
                    // Size rank from the points: up to 1 → 1, up to 3 → 2, up to 10 → 3, otherwise
                    // 4. The 10-point item gives rank 3 and the 30-point item gives rank 4.
                    var sizeRank_S = 1;
                    if (point <= 1f) {
                        sizeRank_S = 1;
                    }
                    else if (point <= 3f)
                    {
                        sizeRank_S = 2;
                    }
                    else if (point <= 10f)
                    {
                        sizeRank_S = 3;
                    }
                    else
                    {
                        sizeRank_S = 4;
                    }
                    obj.GetComponent<SkillExpDropController>().Initialize (sizeRank_S);
                    // パーティクルはUIレイヤーに表示するよう設定します
                    foreach (var particle in obj.GetComponentsInChildren<ParticleSystem>()) {
                        var renderer = particle.GetComponent<Renderer>();
                        renderer.sortingLayerName = "UI";
                        // Order 400 within the "UI" sorting layer decides how these particles
                        // stack against other UI renderers.
                        renderer.sortingOrder = 400;
                    }
                    break;
                default:
                    break;
            }

            // The coroutine runs on FieldManager because UseFor destroys this item's GameObject
            // right after this call.
            FieldManager.Instance.StartCoroutine(AnimatorEndCheck(expType, parentObj, obj, endPos, animeEndFunc));
        }

        /// <summary>
        /// Moves the effect to endPos and runs animeEndFunc when it arrives, then cleans up the
        /// effect and its parent afterwards.
        /// </summary>
        private System.Collections.IEnumerator AnimatorEndCheck(int expType, GameObject parentObj, GameObject obj, Vector3 endPos, Action animeEndFunc) {
            // The distance is measured once, from the item's spot, and sets the tween length: 0.05
            // s per unit for experience and 0.1 s per unit otherwise. For a distance of 20, that
            // is 1 s or 2 s.
            var dis = Vector3.Distance (parentObj.transform.position, endPos);
            Debug.Log ("dis:" + dis);
            if (expType == (int)BattleItemExpInfo.ItemExpEffectType.DANEXP) {
                var animator = obj.GetComponent<Animator>();
                // The experience effect first waits, one frame at a time, until the state on
                // animator layer 0 has played through once.
                while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
                    yield return null;
                }
                // With InQuint the effect accelerates into the target. On arrival the reward
                // callback runs at once, and the effect and its parent are destroyed 0.5 s later.
                parentObj.transform.DOMove(endPos, dis * 0.05f).SetEase(Ease.InQuint).OnComplete(() => {
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        obj.GetComponent<EffectDestroyer2>().Destroy();
                        Destroy(parentObj);
                    });

                    if (animeEndFunc != null) {
                        animeEndFunc ();
                    }
                });
            }
            else {
                parentObj.transform.DOMove (endPos, dis * 0.1f).SetEase (Ease.InQuint).OnComplete (() => {
                    // The skill effect's particles stop emitting 0.5 s after arrival and are
                    // destroyed at 1.0 s, which gives live particles time to fade.
                    DOVirtual.DelayedCall(0.5f, () =>
                        {
                            var obj_particle = obj.GetComponentsInChildren<ParticleSystem>();
                            if (obj_particle != null && obj_particle.Length > 0)
                            {
                                obj_particle.ToList().ForEach( e => e.Stop() );
                            }
                        });

                    DOVirtual.DelayedCall(1.0f, () =>
                        {
                            obj.GetComponent<EffectDestroyer2>().Destroy();
                            Destroy(parentObj);
                        });

                    // The reward is granted on arrival, before the delayed stop and destroy
                    // callbacks run.
                    if (animeEndFunc != null) {
                        animeEndFunc ();
                    }
                });
            }
        }
    }
}
