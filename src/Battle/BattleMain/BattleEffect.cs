using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// Static holder for effect timings, colors and animator names. The private constructor blocks
    /// creating an instance.
    /// </summary>
    public class BattleEffect
    {
        /// <summary>
        /// ダメージを受けたときの点滅時間
        /// </summary>
        public const float DAMAGE_BLINK_TIME = 0.1f;

        /// <summary>
        /// ダメージを受けたときの点滅色
        /// </summary>
        public static Color DAMAGE_BLINK_COLOR = new Color( 1.0f, 0.5f, 0.0f );

        /// <summary>
        /// ダメージを受けたときの点滅色(ミス)
        /// </summary>
        public static Color DAMAGE_MISS_COLOR = new Color( 0.0f, 0.2f, 0.8f );

		/// <summary>
		/// キャンバスへのスケール調整
		/// </summary>
		public const float SCALE_FOR_CANVAS = 100f;

		/// <summary>
		/// 奥埋め時だった際の位置調整(X)
		/// </summary>
		public const float ADJUSTMENT_SPRITE_NEAR_X = 1.0f;

		/// <summary>
		/// 奥埋め時だった際の位置調整(Y)
		/// </summary>
		public const float ADJUSTMENT_SPRITE_NEAR_Y = 0.6f;

		/// <summary>
		/// ライン値によって動く調整値(X,Y参照)
		/// </summary>
		public const float ADJUSTMENT_SPRITE_Y_RATE = 0.5f;

		/// <summary>
		/// ラインが変わったときに動く調整値(X)
		/// </summary>
		public const float ADJUSTMENT_SPRITE_ONE_STEP_X = 0.03f;

		/// <summary>
		/// ラインが変わったときに動く調整値(Y)
		/// </summary>
		public const float ADJUSTMENT_SPRITE_ONE_STEP_Y = 0.03f;

		/// <summary>
		/// 自動ソートのために掛ける定数
		/// </summary>
		public const float AUTO_SORTING_ORDER_RATE = 100f;

		/// <summary>
		/// ドロップ演出時間
		/// </summary>
		private const float DROP_MANA_DURATION = 1.0f;

		/// <summary>
		/// ダメージ表示時間
		/// </summary>
		private const float DAMAGE_VIEW_DURATION = 1f;

		/// <summary>
		/// WAVEが変わるときの余計な待ち時間
		/// </summary>
		public const float INTERVAL_TIME_BETWEEN_WAVE = 1.5f;

		/// <summary>
		/// These strings must match the parameter names in the character Animator controllers, or
		/// setting them has no effect.
		/// </summary>
		public const string CHARA_ANIMATOR_ATTACK = "attack";
		public const string CHARA_ANIMATOR_DAMAGE = "damage";
		public const string CHARA_ANIMATOR_FLIP = "flip";
		public const string CHARA_ANIMATOR_RUN = "run";
		public const string CHARA_ANIMATOR_DIE = "die";
		public const string CHARA_ANIMATOR_WARN = "warn";

		private BattleEffect() { }
    }
}
