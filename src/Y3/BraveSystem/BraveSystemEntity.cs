/*
 * Defines the data shapes for two brave system server calls. One returns a user's list of
 * components, and the other returns one component after an enhancement. The enhancement request
 * carries the component id, which fills the configured API path, and a body that holds only the
 * level.
 */
using UnityEngine;
using Y3.Entities;
using Y3.Data;
using MiniJSON;
using System.Collections.Generic;

namespace Y3.BraveSystem{
	/// <summary>
	/// 勇気システムのコンポーネントを取得するエンティティ
	/// </summary>
	/// <remarks>
	/// user_idのbraveコンポーネント群を取得する
	/// </remarks>
	public class BraveSystemListEntity : BaseEntity<BraveSystemListEntity>
	{

		public List<BraveSystemComponentData>  components { get; set; }
	}

	/// <summary>
	/// 勇気アイテムとゴールド取得エンティティ
	/// </summary>
	/// <remarks>
	/// 勇気アイテムとゴールドを再度取得する
	/// </remarks>
	public class BraveSystemEnhacementEntity : BaseEntity<BraveSystemEnhacementEntity>{
		public BraveSystemComponentData component { get; set; }

		/// <summary>
		/// 上記APIのリクエストクラスです。
		/// </summary>
		public class Request : EntityRequest {
			public long id;

			public Body component;

			public Request(long id,int level){
				this.id =  id;
				// Body is a struct, so this writes the level straight into the request's own field
				// value.
				component.current_level = level;
			}

			public override string ApiFullURL () {
				// The id replaces the {0} placeholder in the apiPath configured for the
				// enhancement entity.
				return string.Format (configs[typeof(BraveSystemEnhacementEntity)].apiPath,id);
			}
		}

		/// <summary>
		/// 今はレベルしか渡さない
		/// </summary>
		public struct Body{
			public int current_level;
		}
	}
}
