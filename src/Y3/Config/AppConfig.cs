/*
 * Holds app-wide read-only settings: store app identifiers in AppConfig and the fixed screen
 * resolution in SystemConfig.
 */
namespace Y3.Config
{
    using UnityEngine;

	using DG.Tweening;

    /// <summary>
    /// アプリケーション全体の設定
    /// </summary>
    public static class AppConfig
    {
        public static readonly long iOSAppId = 0L;
		public static readonly string androidAppId = "YOUR_ANDROID_APP_ID";
    }

	/// <summary>
	/// システムの描画関連の設定
	/// </summary>
	public static class SystemConfig
	{
		#region 画面サイズ

		/// <summary>
		/// Width 1600 and height 1080, stored as x and y.
		/// </summary>
		public static readonly Vector2 Resolution = new Vector2(1600f, 1080f);


		#endregion
	}


}
