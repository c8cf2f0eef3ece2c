/*
 * Plays a player character's death. It runs the die animation, hides the pinch balloon, clears the
 * zoon controller and hides the shadow. When the dead character is the front one of its pair, it
 * also tilts the pair, clears the no-injury flag and plays a voice. Every dead character then
 * floats upward through a DOTween sequence. After entry the state does nothing per frame and
 * consumes every message.
 */
using UnityEngine;
using DG.Tweening;

namespace Battle.BattleMain
{
    public class PlayerCharaDeadState : BattleObjectState<PlayerChara>
    {
        public override void Enter(PlayerChara entity)
        {
            entity.view.Die();
            entity.view.HidePinchFukidashi ();
            entity.zoonCtr.RemoveAll();

            //キャラが死んだ時に影を消す
            entity.ShadowObj.SetActive(false);

            Sequence seq = DOTween.Sequence();

            if (entity.Pair.CharaFront == entity)
            {
                base.Enter(entity);
                entity.view.HideActiveSkillNotice(entity);

                //ゲーム中にキャラが倒れたかどうかのフラグ
                BattleMainSceneController.GameController.GlobalState.NoInjury = false;
                // A duration of 0 applies the -45 degree tilt at once, before the 10-second rise
                // appended below.
                seq.Append(entity.Pair.transform.DORotate(new Vector3(0, 0, -45), 0));

                BattleUtil.PlayVoice(string.Format("away_{0:00}", (int)entity.charaType), false);
            }

            seq.Append(entity.transform.DOLocalMoveY(30, 10));
            seq.Play();
        }

        public override void Execute(PlayerChara entity)
        {
        }

        public override bool OnMessage(PlayerChara entity, BattleObjectTelegram telegram)
        {
            return true;
        }
    }
}
