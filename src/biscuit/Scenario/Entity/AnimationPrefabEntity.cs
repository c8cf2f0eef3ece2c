/*
 * Loads a prefab from Resources by name during Setup. Each SetShow(true) instantiates a new copy
 * under the anim object, placed at anim's own local x and y. SetShow(false) does nothing, and the
 * fade and colour overrides have empty bodies.
 */
using System;
using UnityEngine;
using biscuit.Scenario.Common;
using DG.Tweening;

namespace biscuit.Scenario.Entity
{
    public class AnimationPrefabEntity : BaseEntity
    {
        [SerializeField]
        public GameObject anim;

        /// <summary>
        /// Set by Setup from Resources; it is null when the resource was not found.
        /// </summary>
        protected GameObject prefab;

        public AnimationPrefabEntity()
        {
        }

        public override Type Type { get { return typeof(AnimationPrefabEntity); } }

        public override void Setup(string name)
        {
            // On an empty name or a missing resource, Setup logs the problem and returns before
            // Name is assigned.
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogErrorFormat("PrefabName[{0}] is invalid.", name);
                return;
            }

            prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                Debug.LogErrorFormat("NotFound Prefab. [{0}]", name);
                return;
            }
            this.Name = name;
        }

        public override void SetShow(bool flg, float duration = 0.0f, Action onFinish = null)
        {
            // Every call with true adds another instance, so repeated calls stack copies; duration
            // and onFinish are not used.
            if (flg)
            {
                var instance = GameObject.Instantiate(prefab);
                instance.transform.SetParent(anim.transform);
                var pos = anim.transform.localPosition;
                // SetParent keeps the world position, but this line overwrites it. An anim at
                // local (100, 50, 7) gives the instance local (100, 50, 0).
                instance.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            }
        }

        public override void DoFade(float startValue, float endValue, float duration, Action onFinish = null)
        {
        }

        public override void DoCrossFade(BaseEntity after, float duration, Action onFinish = null)
        {
        }

        public override void SetColor(float r, float g, float b, float a)
        {
        }

        public override void SetColor(float r, float g, float b, float a, float duration, string ease, Action onFinish = null)
        {
        }

        public Color GetColor()
        {
            return Color.white;
        }

        /// <summary>
        /// Clears both references before base.Delete destroys the GameObject.
        /// </summary>
        public override void Delete()
        {
            anim = null;
            prefab = null;
            base.Delete();
        }
    }

}
