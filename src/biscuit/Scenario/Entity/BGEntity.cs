/*
 * Renders a background sprite whose public scale is measured against a fit-to-screen-height
 * factor, so a scale of 1 makes the image as tall as the configured screen.
 */
using System;
using UnityEngine;
using DG.Tweening;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.Entity
{
    public class BGEntity : SpriteEntity
    {
        public BGEntity()
        {
        }

        public override Type Type { get { return typeof(BGEntity); } }

        public override void Setup(string name)
        {
            var sprite = DataLoader.LoadBG(name, false);
            this.Name = name;
            this.image.sprite = sprite;
            // Native size makes the rect match the sprite's pixel size, so the factor applies to
            // the sprite's own height.
            this.image.SetNativeSize();
        }

        // BGは背景として使う想定であり、画面の高さを揃えてレンダリングしなけらばならない為
        // 比率を揃えて拡大倍率を調整
        private float FixScale()
        {
            // For a screen height of 1080 and a preferredHeight of 720, the factor is 1.5.
            return ScenarioConfig.ScreenSize.y / this.image.preferredHeight;
        }

        public override float GetScale()
        {
            // This is the inverse of SetScale: a localScale.x of 3 with a factor of 1.5 reports 2.
            return this.transform.localScale.x / FixScale();
        }

        public override void SetScale(float scale)
        {
            this.transform.localScale = Vector3.one * scale * FixScale();
        }
    }
}
