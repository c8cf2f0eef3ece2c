/*
 * When shown, instantiates the prefab under anim and sets up its character transform controller
 * with the stored character id.
 */
using System;
using biscuit.Scenario.Common;
using UnityEngine;
using UnityEngine.UI;

namespace biscuit.Scenario.Entity
{
    public class TransAnimationEntity : AnimationPrefabEntity
    {
        private int characterId;
        public override Type Type { get { return typeof(TransAnimationEntity); } }

        /// <summary>
        /// Must be called before SetShow(true), or the id stays at its default of 0.
        /// </summary>
        public void SetupTransCharacter(int id)
        {
            characterId = id;
        }

        /// <summary>
        /// Each show creates a new instance under anim at anim's local x and y; hiding does nothing
        /// here and does not call the base.
        /// </summary>
        public override void SetShow(bool flg, float duration = 0, Action onFinish = null)
        {
            if (flg)
            {
                var obj = GameObject.Instantiate<GameObject>(this.prefab);
                var character = obj.GetComponent<global::biscuit.Scenario.Effect.CharacterTransformController>();
                character.Setup(characterId);
                obj.transform.SetParent(anim.transform);
                var pos = anim.transform.localPosition;
                obj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            }
        }

    }
}
