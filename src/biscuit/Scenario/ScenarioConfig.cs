/*
 * Scenario settings on a singleton MonoBehaviour, mostly inspector fields, plus a static screen
 * size used for layout. CanvasScale is what Live2DActorEntity.Setup reads as its position scale.
 */
using System;
using UnityEngine;

namespace biscuit.Scenario
{
    public class ScenarioConfig : global::biscuit.Utils.SingletonMonoBehaviour<ScenarioConfig>
    {

        [SerializeField]
        public bool auto = false;

        /// <summary>
        /// Wraps the public canvasScale field, so both names read and write the same value.
        /// </summary>
        public float CanvasScale
        {
            get { return canvasScale; }
            set { canvasScale = value; }
        }

        /// <summary>
        /// Static and writable; StillEntity divides its height by the image height to fit stills to
        /// the screen.
        /// </summary>
        public static Vector2 ScreenSize = new Vector2(1920, 1080);

        public const string AssetBundleBasePath = "AssetBundle/";

        public const string AssetBundlePrefixAndroid = "Android";
        public const string AssetBundlePrefixIOS = "iOS";

        public string AssetBundleUrl = "http://localhost:8080/";
        public string AssetBundleJson = "asset_bundle.json";

        public string ScenarioViewPrefabPath = "biscuit/Prefab/ScenarioView";

        public bool IsSimulation = true;

        public float canvasScale = 1.0f;
        /// <summary>
        /// Computed once from ScreenSize at field initialization: (320, 180) for 1920 by 1080.
        /// </summary>
        public Vector2 PositionNormalize = new Vector2(ScreenSize.x / 6.0f, ScreenSize.y / 6.0f);

        /// <summary>
        /// 文字が出てくる間隔
        /// </summary>
        [SerializeField, Range(0.001f, 1.00f)]
        public float intervalForCharacterDisplay = 0.05f;
        /// <summary>
        /// Range only limits the inspector slider; code can still assign values outside it.
        /// </summary>
        [SerializeField, Range(0.001f, 10.00f)]
        public float intervalForAutoWait = 1.00f;

        [SerializeField]
        public Color MaskBlackColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);

        [SerializeField]
        public bool lipsync = true;
        
        [SerializeField]
        public string detaultNameFont = string.Empty;

        [SerializeField]
        public string detaultMessageFont = string.Empty;

        [SerializeField]
        public float messageLineSpacing = 1.0f;
    }
}
