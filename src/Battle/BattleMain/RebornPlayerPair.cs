using UnityEngine;

namespace Battle.BattleMain
{
	/// <summary>
	/// Reborn―プレイヤー
	/// </summary>
	public class RebornPlayerPair {
		
		public long id;
		public FriendType friendType;
		/// <summary>
		/// 最低リバイヴ時間
		/// </summary>
		/// <value>The require reborn time.</value>
		public float requireRebornTime { get; private set; }
		/// <summary>
		/// 時間
		/// </summary>
		/// <value>The reborn time.</value>
		public float rebornTime { get; private set; }
		/// <summary>
		/// キャラ情報
		/// </summary>
		/// <value>The chara infos.</value>
		public PlayerCharaInfo[] charaInfos { get; private set; }
		/// <summary>
		/// レーン
		/// </summary>
		/// <value>The game y.</value>
		public int gameY { get; private set; }
		/// <summary>
		/// バトルレベル
		/// </summary>
		/// <value>The level of the battle.</value>
		public int battleLevel { get; private set; }
		/// <summary>
		/// ペアID
		/// </summary>
		/// <value>The pair identifier.</value>
		public int pairId { get; private set; }
		/// <summary>
		/// オーナーID
		/// </summary>
		/// <value>The owner identifier.</value>
		public int ownerId { get; private set; }
		/// <summary>
		/// オーナーチェック
		/// </summary>
		/// <value><c>true</c> if this instance is owner; otherwise, <c>false</c>.</value>
		public bool IsOwner {
			get {
				return this.friendType == FriendType.OWNER;
			}
		}

		// 現在は生成時を再生成する為
		/// <summary>
		/// ペアを再生成
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="pair">Pair.</param>
		/// <param name="rebornTime">Reborn time.</param>
		public static RebornPlayerPair Create(PlayerPair pair , float rebornTime){
			RebornPlayerPair r = new RebornPlayerPair ();
            r.id = pair.id;
			r.requireRebornTime = rebornTime;
			// The revive time is absolute battle time: the current time plus the required wait.
			r.rebornTime = GameTime.BattleTime + r.requireRebornTime;

			// リバイブ時はレベルを1下げる（最低1）
			r.battleLevel = pair.BattleLevel <= 1 ? 1 : pair.BattleLevel - 1;

			// This keeps the same array reference, so later changes made through the pair also
			// show here.
			r.charaInfos = pair.charaInfos;

			// 今のレーン
			r.gameY = pair.currentGameY;
			// プレイヤーのペアに設定されるID
			r.pairId = pair.PairId;
			// どのプレイヤーが出したキャラか
			r.ownerId = pair.OwnerId;
			r.friendType = pair.friendType;
			return r;
		}
	}
}
