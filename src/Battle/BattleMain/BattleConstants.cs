using UnityEngine;
using Scm.Common.Packet;

namespace Battle.BattleMain
{
	/// <summary>
	/// Battle tuning values. Units follow the field's world coordinates and battle seconds.
	/// </summary>
	public class BattleConstants
	{
		public const float DEFAULT_GAME_SPEED = 1.0f;
		public const float HIGH_GAME_SPEED = 1.5f;

		public const float MANA_SPHERE_FALL_SPEED = 10f;

		/// <summary>
		/// 最大ペア数
		/// </summary>
		public const int MAX_PAIR_COUNT = 4;

		/// <summary>
		/// 属性の種類
		/// </summary>
		public const int ATTRIBUTE_TYPE_COUNT = 5;

		/// <summary>
		/// 基礎移動速度
		/// </summary>
		public const float BASE_WALK_SPEED = 1f;

		/// <summary>
		/// ペア移動にかける時間
		/// </summary>
		public const float PAIR_SWITCH_TIME = 0.2f;

		/// <summary>
		/// ペアの通常時ポジション X
		/// </summary>
		public const float PAIR_POSITION_NORMAL_X = 1.0f;

		/// <summary>
		/// ペアの通常時ポジション Y
		/// </summary>
		public const float PAIR_POSITION_NORMAL_Y = -0.5f;

		/// <summary>
		/// 逃げるときのHP割合
		/// </summary>
		public const float HP_RATE_ESCAPE = 1f / 3f;

		/// <summary>
		/// 前衛から後衛に移るときのHP割合
		/// </summary>
		public const float HP_RATE_SWITCH_FRONT_TO_BACK = 1f / 3f;

		/// <summary>
		/// 後衛から前衛に移るときのHP割合
		/// </summary>
		public const float HP_RATE_SWITCH_BACK_TO_FRONT = 1f / 2f;

		public const float DAMAGE_SCALE_WEAK = 0.75f;

		public const float DAMAGE_SCALE_NORMAL = 1f;

		public const float DAMAGE_SCALE_STRONG = 1.5f;

		/// <summary>
		/// 吹き飛ばし力
		/// </summary>
		public const float BASE_KNOCKBACK_RATE = 5e-4f;

		/// <summary>
		/// ノックバック計算時間
		/// </summary>
		public const float KNOCKBACK_TIME = 0.2f;

		/// <summary>
		/// ノックバック吹き飛ばし最低值
		/// </summary>
		public const float MIN_KNOCKBACK_SPEED = 0.1f;

		/// <summary>
		/// ノックバック吹き飛ばし最大値
		/// </summary>
		public const float MAX_KNOCKBACK_SPEED = 5.0f;

		public const float DUMMY_KNOCKBACK_SPEED = 2.0f;

		/// <summary>
		/// 加速時間
		/// </summary>
		public const float BOOST_TIME = 5f;

		/// <summary>
		/// 加速した時の速度の倍率
		/// </summary>
		public const float BOOST_SPEED_RATE = 2.0f;

		/// <summary>
		/// 遠距離攻撃が発生する秒数
		/// </summary>
		public const float LONG_ATTACK_TIME = 0.5f;

		/// <summary>
		/// 玉の数
		/// </summary>
		public const int SKILL_BALL_COUNT = 5;

		/// <summary>
		/// 玉の大きさ
		/// </summary>
		public const int SKILL_BALL_SIZE = 200;

		/// <summary>
		/// これ以下だと表示が変わる
		/// </summary>
		public const int SKILL_POINT_MAX = 1000;

		//指定の量を超えたらスキルを設置しない
		public const int MAX_SKILL_BALL_COUNT_ON_OBSTACLES = 4;

		//スキルボール出現頻度
		public const float SKILL_BALL_SPAWN_PACE_BASE = 10.0f;

		//プレイヤーの障害物に置くのを不利にするために使うレート
		public const float DISFAVOR_PLAYER_OBSTACLES_RATE = 0.5f;

		/// <summary>
		/// 敵の思考用基礎値
		/// </summary>
		public const float AI_EVAL_BASE = 100f;

		/// <summary>
		/// 敵の思考用基礎値
		/// </summary>
		public const float AI_EVAL_FIXED_BASE = 1000f;

		/// <summary>
		/// 敵の思考用 現在位置ボーナス値
		/// </summary>
		public const float AI_EVAL_CURRENT_LINE_BONUS = 1000f;

		/// <summary>
		/// Outweighs the current-line bonus of 1000, so an empty line is rated above staying put.
		/// </summary>
		public const float AI_EVAL_ZERO_CHARA_LINE_BONUS = 3000;

		/// <summary>
		/// 敵の思考用 何ペア以上いるとペナルティがかかるのか
		/// </summary>
		public const int AI_EVAL_OVER_PENALTY_PAIR_COUNT = 2;

		/// <summary>
		/// 敵の思考用 任意のペア数移動しているとペナルティが入るよ
		/// </summary>
		public const float AI_EVAL_OVER_TWO_PAIRS_LINE_BONUS = -100000.0f;

		/// <summary>
		/// キャラクターのHPがこれ以下なら生存判定を外す
		/// </summary>
		public const float AI_OUT_COUNT_HP_RATE = 0.25f;

		/// <summary>
		/// 現在地が森の場合に入るペナルティ値
		/// </summary>
		public const float AI_EVAL_IS_FOREST = -10000f;

		/// <summary>
		/// まだキャラが選出されていないプレイヤーチームがいる場合の加算値
		/// 画面に一枚もいない状態もこれ
		/// </summary>
		public const float AI_EVAL_BEFORE_SELECT = 5000f;

		//森の中にいた場合移動速度が下がります
		public const float FOREST_WALK_PENALTY = 2.0f;

		//設置候補地のレートに使用
		public const float AI_EVAL_BASE_RATE_ENEMY_NORMAL = 10.0f;
		public const float AI_EVAL_BASE_RATE_ENEMY_BOSS = AI_EVAL_BASE_RATE_ENEMY_NORMAL;
		public const float AI_EVAL_BASE_RATE_LINE_MAX_WHOLE_MIN_PLAYER_OBSTACLE = 1.5f;
		public const float AI_EVAL_BASE_RATE_LINE_MAX_OBSTACLE = 1.2f;

		/// <summary>
		/// 再計算する秒数
		/// </summary>
		public const float AI_AUTO_RECALC_TIME = 3f;

		/// <summary>
		/// 短距離攻撃の発生半径
		/// </summary>
		public const float SHORT_ATTACK_RADIUS = 1.0f;

		/// <summary>
		/// 遠距離攻撃に使用するマージンの許容値。
		/// これを超えた場合には攻撃を行わない。
		/// </summary>
		public const float LONG_ATTACK_MARGIN_TOLERANCE = 1.0f;

		public const float ACTIVE_TIME_ENEMY_COUNTER_DELAY = 0.5f;

		public const float ACTIVE_TIME_INTERVAL = 1f;

		public const float CRITICAL_POW_BATTLE_LEVEL_ABOVE = 1.3f;

		/// <summary>
		/// Reciprocal of the value above: 1 / 1.3 is about 0.7692308, so the levels above and below
		/// are symmetric.
		/// </summary>
		public const float CRITICAL_POW_BATTLE_LEVEL_BELOW = 0.7692308f;

		public const float ENEMY_CRITICAL_DOWN_TIME = 5f;

		public const int PAIR_NEAR_DISTANCE = 2;
		public const int CHAIN_TOO_MUCH_COUNT = 3;
		public const int CHAIN_COUNT_PER_LINE = 3;

		/// <summary>
		/// 通常攻撃の待機時間
		/// </summary>
		public const float PLAYER_ATTACK_DELAY_DEFAULT = 0.3f;

		/// <summary>
		/// 後衛からの攻撃の待機時間
		/// </summary>
		public const float PLAYER_ATTACK_DELAY_BACK = 0.8f;

		/// <summary>
		/// 3line固定
		/// </summary>
		public const int LINE_COUNT = 3;

		/// <summary>
		/// Middle index of the three lines 0, 1 and 2.
		/// </summary>
		public const int CENTER_LINE = 1;

		/// <summary>
		/// 横の長さ
		/// </summary>
		public const int LINE_RESOLUTION = 9;

		/// <summary>
		/// 未知のY座標
		/// </summary>
		public const int TARGET_UNKNOWN = -1;

		/// <summary>
		/// Lineの最初の位置
		/// </summary>
		public const int LINE_FIRST_POS = 9;

		/// <summary>
		/// Lineの最後の位置
		/// </summary>
		public const int LINE_LAST_POS = 8;

		/// <summary>
		/// 敵の負け位置
		/// </summary>
		public const int LINE_LOSE_POS = 11;

		/// <summary>
		/// 敵の出現地
		/// </summary>
		public const int ENEMY_SPAWN_POS = 0;

		/// <summary>
		/// 左端
		/// </summary>
		public const float LEFT_START = -9f;

		/// <summary>
		/// 右端
		/// </summary>
		public const float RIGHT_START = 8f;

		/// <summary>
		/// 上端
		/// </summary>
		public const float TOP_START = 3f;

		/// <summary>
		/// 下端
		/// </summary>
		public const float BOTTOM_START = -2f;

		/// <summary>
		/// 画面真ん中
		/// </summary>
		public const float X_CENTER = -0.5f;
		/// <summary>
		/// 画面横真ん中
		/// </summary>
		public const float Y_CENTER = 0.5f;

		/// <summary>
		/// フィールドの横
		/// </summary>
		public const float FIELD_WIDTH = 17f;

		/// <summary>
		/// フィールドの縦
		/// </summary>
		public const float FIELD_HEIGHT = 5f;

		/// <summary>
		/// 1枠あたりの横の長さ
		/// </summary>
		public const float ONE_WIDTH = 2.4f;

		/// <summary>
		/// 防御力の負の値の最大値
		/// </summary>
		public const int MIN_DEFENCE = -5000;

		//フレンドタイプで使う
		public const string FRIEND_TYPE_FRIEND = "FRIEND";
		public const string FRIEND_TYPE_GUEST = "GUEST";

		/// <summary>
		/// Compared against SystemInfo.systemMemorySize, which Unity reports in megabytes.
		/// </summary>
		const int LOW_MEMORY_DEVICE_BORDER = 1100;

		/// <summary>
		/// Unmapped types fall through to a generic fallback name rather than throwing.
		/// </summary>
		public static string CharaName(PlayerCharaType type)
		{
			switch(type)
			{
			case PlayerCharaType.YUUNA_YUUKI: return "結城 友奈";
			case PlayerCharaType.MIMORI_TOUGOU: return "東郷 美森";
			case PlayerCharaType.FUU_INUBOUSAKI: return "犬吠埼 風";
			case PlayerCharaType.ITSUKI_INUBOUSAKI: return "犬吠埼 樹";
			case PlayerCharaType.KARIN_MIYOSHI: return "三好 夏凜";
			case PlayerCharaType.SUMI_WASIO: return "鷲尾 須美";
			case PlayerCharaType.GIN_MINOWA: return "三ノ輪 銀";
			case PlayerCharaType.SONOKO_NOGI: return "乃木 園子";
			case PlayerCharaType.WAKABA_NOGI: return "乃木 若葉";
			case PlayerCharaType.TAMAKO_DOI: return "土居 球子";
			case PlayerCharaType.ANZU_IYOJIMA: return "伊予島 杏";
			case PlayerCharaType.CHIKAGE_KOORI: return "郡 千景";
			case PlayerCharaType.YUUNA_TAKASHIMA: return "高嶋 友奈";
			case PlayerCharaType.UTANO_SHIRATORI: return "白鳥 歌野";
			case PlayerCharaType.SEKKA_AKIHARA: return "秋原 雪花";
			case PlayerCharaType.NATSUME_KOHAGURA: return "古波蔵 棗";
			}

			return "無名の勇者";
		}


		/// <summary>
		/// Devices below the memory border load resources with the "_low" suffix; all others use
		/// the plain name.
		/// </summary>
		public static string ResourceSuffix()
		{
			if(SystemInfo.systemMemorySize < LOW_MEMORY_DEVICE_BORDER)
				return "_low";

			return string.Empty;
		}
	}
}
