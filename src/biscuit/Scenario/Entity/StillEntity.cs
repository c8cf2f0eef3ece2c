/*
 * Still images as sprites whose scale is given relative to a factor that fits the image height to
 * the screen height.
 */
using System;
using biscuit.Scenario.Common;
using UnityEngine;

namespace biscuit.Scenario.Entity
{
    public class StillEntity : SpriteEntity
    {
        public override Type Type { get { return typeof(StillEntity); } }

        public override void Setup(string name)
        {
            var sprite = DataLoader.LoadStill(name, false);
            Name = name;
            this.image.sprite = sprite;
            this.image.SetNativeSize();
        }

        /// <summary>
        /// Stillそのままだとサイズがでかいので高さを画面（1080）にあわせる
        /// </summary>
        private float FixScale()
        {
            // With a preferredHeight of 2160 and a screen height of 1080 the factor is 0.5.
            return ScenarioConfig.ScreenSize.y / this.image.preferredHeight;
        }

        public override float GetScale() {
            return base.transform.localScale.x / FixScale();
        }
        
        /// <summary>
        /// SetScale(2) then gives a localScale of 1.0, and GetScale divides that back to 2.
        /// </summary>
        public override void SetScale(float scale)
        {
            this.transform.localScale = Vector3.one * scale * FixScale();
        }
    }
}
