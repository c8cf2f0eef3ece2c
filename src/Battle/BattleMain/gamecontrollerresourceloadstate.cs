/*
 * Prepares a battle scene before play starts. Each Execute call moves a private state machine
 * forward one step. It waits for the local manifest, lists the asset bundles needed by the quest's
 * deck, enemies and boss, and loads them. It then registers voice cue sheets and preloads sprites
 * and effect prefabs. Finally it creates the players and hands the FSM to
 * GameControllerOnWaveState. Long steps run as UniRx coroutines: while one runs, the state is set
 * to NONE, which no case handles, and the coroutine's completion callback sets the next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Y3;
using Y3.Sound;
using UniRx;
using Y3.Utils;
using Y3.Tutorial;
using Y3.Data;
namespace Battle.BattleMain
{
/// <summary>
/// Battle開始直後のResourceロード処理を行う。
/// </summary>
public class GameControllerResourceLoadState : BattleObjectState<BattleMainSceneController>
{
	/// <summary>
	/// ステートの内部ステート
	/// </summary>
	enum INTERNAL_STATE
	{
		/// <summary>
		/// 初期化中
		/// </summary>
		MANIFEST_LOAD_WAIT,

		/// <summary>
		/// Assetbundleのロード設定
		/// </summary>
		ASSETBUNDLE_LOAD_SETTING,

		/// <summary>
		/// Assetbundleのロード開始
		/// </summary>
		ASSETBUNDLE_LOAD_START,

		/// <summary>
		/// Assetbundleのロード完了待ち
		/// </summary>
		ASSETBUNDLE_LOAD_WAIT,

		/// <summary>
		/// ボイスデータの設定
		/// </summary>
		VOICE_DATA_SETTING,

		/// <summary>
		/// ロード完了
		/// </summary>
		LOAD_COMPLETE,


		/// <summary>
		/// リソースの先読みアセット
		/// </summary>
		ASSET_PRELOAD,
		
		
		/// <summary>
		/// 何もなし
		/// </summary>
		NONE
	}
	/// <summary>
	/// Execution always begins by polling for the manifest; the state only moves forward, apart
	/// from the NONE pauses.
	/// </summary>
	private INTERNAL_STATE state = INTERNAL_STATE.MANIFEST_LOAD_WAIT;
	
	/// <summary>
	/// Cached on every Execute so the coroutines, which take no parameters, can reach the owner's
	/// ResourceManager.
	/// </summary>
	private BattleMainSceneController entity = null;
	
	/// <summary>
	/// Maps each bundle name to whether its async load has reported back. AssetBundleLoadSetting
	/// fills it, the loader callbacks set entries to true, and the wait state polls it.
	/// </summary>
	private Dictionary<string, bool> loadList = new Dictionary<string, bool>();
	
	/// <summary>
	/// ステート開始時に呼ばれる処理
	/// </summary>
	/// <param name="entity">オーナーのObject</param>
	public override void Enter(BattleMainSceneController entity)
	{
		// No setup happens here; the loading work starts on the first Execute call.
		base.Enter(entity);
	}

	/// <summary>
	/// 毎フレームの呼ばれる処理
	/// </summary>
	/// <param name="entity">オーナーのObject</param>
	public override void Execute(BattleMainSceneController entity)
	{
		this.entity = entity;
		switch(this.state)
		{
		case INTERNAL_STATE.MANIFEST_LOAD_WAIT:
			// Polled once per frame; nothing else happens until the manifest reports as loaded.
			if(entity.ResourceManager.IsLoadLocalManifest())
			{
				this.state = INTERNAL_STATE.ASSETBUNDLE_LOAD_SETTING;
			}
			break;
		case INTERNAL_STATE.ASSETBUNDLE_LOAD_SETTING:
			// A positive count starts loading. With a count of zero, the loading and voice steps
			// are skipped and play goes straight to player creation.
			if(this.AssetBundleLoadSetting() > 0)
			{
				this.state = INTERNAL_STATE.ASSETBUNDLE_LOAD_START;
			}
			else
			{
				this.state = INTERNAL_STATE.LOAD_COMPLETE;
			}
			break;
		case INTERNAL_STATE.ASSETBUNDLE_LOAD_START:
			// Setting NONE before starting the coroutine stops later frames from starting it again
			// while it runs.
			this.state = INTERNAL_STATE.NONE;
			Observable.FromCoroutine( AssetBundleLoadStart )
			.Subscribe( _ => 
            {
				// FromCoroutine emits when AssetBundleLoadStart finishes. That coroutine only
				// issues the requests, so the loads may still be in progress when this runs.
				this.state = INTERNAL_STATE.ASSETBUNDLE_LOAD_WAIT;
			});			
			break;
		case INTERNAL_STATE.ASSETBUNDLE_LOAD_WAIT:
			foreach(KeyValuePair<string,bool> pair in this.loadList)
			{
				// Any bundle still false ends this frame's Execute; the check repeats next frame
				// until every flag is true.
				if(pair.Value == false) { return; }
			}
			this.state = INTERNAL_STATE.VOICE_DATA_SETTING;
			break;
		case INTERNAL_STATE.VOICE_DATA_SETTING:
			// Runs only after all listed bundles have reported loaded.
			this.VoiceSetting();
			this.state = INTERNAL_STATE.ASSET_PRELOAD;
			break;
		case INTERNAL_STATE.ASSET_PRELOAD:
			this.state = INTERNAL_STATE.NONE;
			Observable.FromCoroutine(PreloadHeavyAssets)
			.Subscribe(_ => 
			{
				// Only a log; this coroutine's end does not gate the state change, so heavy
				// preloading may still be running when play moves on.
				Debug.Log("finished PreloadHeavyAssets");

			});
			Observable.FromCoroutine(PreloadAssets)
			.Subscribe(_ => 
			{
				// Only the card sprite preload decides when loading is complete.
				this.state = INTERNAL_STATE.LOAD_COMPLETE;

			});			
			break;
		case INTERNAL_STATE.LOAD_COMPLETE:
			//プレイヤーの生成
			PlayerCreator player_creator = new PlayerCreator();
			// Players are built only after the bundles and preloads that this state waits on are
			// in place.
			player_creator.CreatePlayers();
			//ダメージカウンタの初期化
			DamageCounter.Initialize();
			//状態遷移
			entity.Fsm.ChangeState(new GameControllerOnWaveState());
			break;
		}
	}
	/// <summary>
	/// Assetbundleロード対象のファイル情報を列挙
	/// </summary>
	private int AssetBundleLoadSetting()
	{
		// For a tutorial player, the image of every page with a non-null image path in three fixed
		// dialog entries is queued as "tutorial/" plus that path. These adds do not check for
		// existing keys.
		if (TutorialRootController.Tutee)
		{
			List<PageData> l = new List<PageData>();
			l.AddRange(TutorialData.DialogUpdate[400].pages);
			l.AddRange(TutorialData.DialogUpdate[410].pages);
			l.AddRange(TutorialData.DialogUpdate[420].pages);
			l.ForEach(x =>
			{
				if (x.image_path != null)
				{
					string path = string.Format("tutorial/{0}", x.image_path);
					// Dictionary.Add throws on a key that is already present. That is why the
					// per-card adds further down check ContainsKey first.
					this.loadList.Add(path, false);
				}
			});
			l.Clear();
		}
		// 絶対にロードしたいBundleのディレクトリを指定。
		this.loadList.Add("battle/character_common", false);
		this.loadList.Add("battle/model_common", false);
		this.loadList.Add("accessory/accessory_common", false);
		// With no deck, every listed character bundle is queued, with the suffix; number 15 is not
		// in the list. With a deck, only the characters in use are queued.
		if(BattlePrepareController.quest.deck == null)
		{
			// 絶対にロードしたいBundleのディレクトリを指定。
			this.loadList.Add("battle/character_01" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_02" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_03" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_04" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_05" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_06" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_07" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_08" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_09" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_10" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_11" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_12" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_13" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_14" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_16" + BattleConstants.ResourceSuffix(), false);
			this.loadList.Add("battle/character_17" + BattleConstants.ResourceSuffix(), false);
		}
		else
		{
			// リーダーキャラクターはパーティ編成によらずロードを行う。
			string path = String.Format("battle/character_{0:00}", 1);
			this.loadList.Add(path, false);
			// 編成した本のキャラクターのみロードを行う。
			foreach (BattleCardData data in BattlePrepareController.quest.deck.cards)
			{
				// バトルキャラクター画像
				int character_type = (int)data.base_info.character_type;
				// For example, character_type 7 gives "battle/character_07" followed by the
				// suffix. A second card of the same type is skipped by the ContainsKey check.
				path = String.Format("battle/character_{0:00}", character_type) + BattleConstants.ResourceSuffix();
				if (!this.loadList.ContainsKey(path))
				{
					this.loadList.Add(path, false);
				}
				// サポーターのキャラクター画像
				if(data.supporter != null && data.supporter.base_info != null)
				{
					character_type = (int)data.supporter.base_info.character_type;
					path = String.Format("battle/character_{0:00}", character_type) + BattleConstants.ResourceSuffix();
					if (!this.loadList.ContainsKey(path))
					{
						this.loadList.Add(path, false);
					}
				}
				// カードの高解像度立ち絵
				long card_id = data.base_info.master_id;
				MasterCardData cardData = MasterDataStore.GetCardData(card_id);
				if(cardData != null)
				{
					// {0:000000} pads the image id to six digits, for example 42 gives
					// "card/image_000042".
					path = String.Format("card/image_{0:000000}", cardData.image_id);
					if (!this.loadList.ContainsKey(path))
					{
						this.loadList.Add(path, false);
					}
				}
				// キャラクターモデル
				path = String.Format("battle/model_{0:00}", (int)data.base_info.character_type);
				if (!this.loadList.ContainsKey(path))
				{
					this.loadList.Add(path, false);
				}
				// アクセサリー（アイコン用アセットバンドルがすでにロードされていないかチェック）
				if (data.accessories != null && data.accessories.Length > 0)
				{
					for( int i = 0; i < data.accessories.Length; i++ )
					{
						Accessorie ac = data.accessories[i];
						MasterAccessoryData acdata = MasterDataStore.GetAccessoryData(ac.master_id);
						// {0:0000} pads the accessory's unique id, for example 12 gives
						// "accessory/0012". PreloadAssets later loads a sprite from this same
						// bundle.
						path = String.Format("accessory/{0:0000}", acdata.unique_id);
						if (!this.loadList.ContainsKey(path))
						{
							this.loadList.Add(path, false);
						}
					}
				}
			}
		}
		// Added unconditionally; like the fixed entries above, it assumes the key is not yet
		// present.
		this.loadList.Add("character/sd", false);

		// 敵キャラクター
		this.loadList.Add("battle/enemy_common", false);
		// エネミー
		foreach(EnemyData data in BattlePrepareController.quest.enemies)
		{
			// For example, enemy_type 25 gives "battle/enemy_0025" plus the suffix. Repeated enemy
			// types are queued once.
			string path = String.Format("battle/enemy_{0:0000}", data.enemy_type) + BattleConstants.ResourceSuffix();
			if (!this.loadList.ContainsKey(path))
			{
				this.loadList.Add(path, false);
			}
		}
		// ボスエネミー
		string path2 = String.Format("battle/enemy_{0:0000}", BattlePrepareController.quest.boss.statuses[0].enemy.enemy_type) + BattleConstants.ResourceSuffix();
		if (!this.loadList.ContainsKey(path2))
		{
			this.loadList.Add(path2, false);
		}
		// ロード終了フラグのリセット
		List<string> keys = new List<string>(this.loadList.Keys);
		foreach(string key in keys)
		{
			this.loadList[key] = false;
		}
		// The number of distinct bundles queued; Execute uses it to decide whether loading is
		// needed.
		return this.loadList.Count;
	}
	/// <summary>
	/// Assetbundleロードの呼び出し
	/// </summary>
	private IEnumerator AssetBundleLoadStart()
	{
		// The key list is copied because the load callbacks write into loadList while this
		// coroutine is still enumerating.
		List<string> keyList = new List<string>(this.loadList.Keys);
		foreach(string key in keyList)
		{
			this.entity.ResourceManager.LoadAssetBundleAsync(key, (obj) => 
			{ 
				// The callback's argument is used as the key. It must match the requested name for
				// the wait state to see that bundle as done.
				this.loadList[obj] = true; 
			});

			// One request is issued per frame. The coroutine ends as soon as the last request has
			// been issued.
			yield return null;
		}
	}
	private void VoiceSetting()
	{
		// Mirrors the bundle list: with no deck, the same sixteen character numbers get a cue
		// sheet, each named "chara_NN" after its file.
		if(BattlePrepareController.quest.deck == null)
		{
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_01.acb"),null,"chara_01");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_02.acb"),null,"chara_02");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_03.acb"),null,"chara_03");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_04.acb"),null,"chara_04");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_05.acb"),null,"chara_05");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_06.acb"),null,"chara_06");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_07.acb"),null,"chara_07");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_08.acb"),null,"chara_08");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_09.acb"),null,"chara_09");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_10.acb"),null,"chara_10");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_11.acb"),null,"chara_11");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_12.acb"),null,"chara_12");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_13.acb"),null,"chara_13");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_14.acb"),null,"chara_14");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_16.acb"),null,"chara_16");
			Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath("snd/chara_17.acb"),null,"chara_17");
		}
		else
		{
			// 編成した本のキャラクターのみロードを行う。
			foreach (BattleCardData data in BattlePrepareController.quest.deck.cards)
			{
				int character_type = (int)data.base_info.character_type;
				// For example, character_type 3 gives the key "chara_03" and the file
				// "snd/chara_03.acb" under the persistent data path. Repeated types are not
				// filtered out here.
				string key = String.Format("chara_{0:00}", character_type);
				string path = "snd/" + key + ".acb";
				Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath(path),null,key);
				// サポーターのキャラクターボイス
				if(data.supporter != null && data.supporter.base_info != null)
				{
					character_type = (int)data.supporter.base_info.character_type;
					key = String.Format("chara_{0:00}", character_type);
					path = "snd/" + key + ".acb";
					Conductor.AddCueSheet(PathUtil.ToPersistentDataPathDirectoryPath(path),null,key);
				}
			}
		}
	}
	/// <summary>
	/// ステートが実行している最中にメッセージを受取時処理
	/// </summary>
	/// <param name="entity">オーナーのObject</param>
	/// <param name="telegram">受取メッセージ</param>
	/// <returns>メッセージのハンドリング結果を返す</returns>
	public override bool OnMessage(BattleMainSceneController entity, BattleObjectTelegram telegram)
	{
		// This state handles no telegrams.
		return false;
	}
	
	/// <summary>
	/// Requests the battle atlas sprite for each deck card and supporter, and the battle sprite for
	/// each accessory. It counts requests in loadNum and callbacks in loadedCounter, and finishes
	/// once the two match. For example, three cards with one supporter and two accessories give
	/// loadNum 6, so it waits for six callbacks.
	/// </summary>
	IEnumerator PreloadAssets()
	{
		int loadNum = 0;
		int loadedCounter = 0;
		
		// A quest with no deck has no card sprites to preload, so the coroutine ends at once.
		if(BattlePrepareController.quest.deck == null)
		{
			yield break;
		}
		foreach(BattleCardData card in BattlePrepareController.quest.deck.cards)
		{
			// バトルキャラクター画像
			int character_type = (int)card.base_info.character_type;
			string bundle_name = String.Format("battle/character_{0:00}", character_type) + BattleConstants.ResourceSuffix();
			// The atlas name uses the same padded type as the bundle, for example type 7 reads
			// "BattleCharacterAtlas_07_01" from the character_07 bundle.
			string asset_name = String.Format("BattleCharacterAtlas_{0:00}_01", character_type);
			loadNum++;
			
			this.entity.ResourceManager.GetResourceAsync<Sprite>(bundle_name, asset_name, (sp) =>
			{
				// The lambdas capture the local counters, so callbacks that arrive in later frames
				// still update the count that the final wait reads.
				loadedCounter++;
			});
			yield return null;
			// サポーターのキャラクター画像
			if(card.supporter != null && card.supporter.base_info != null)
			{
				character_type = (int)card.supporter.base_info.character_type;
				bundle_name = String.Format("battle/character_{0:00}", character_type) + BattleConstants.ResourceSuffix();
				asset_name = String.Format("BattleCharacterAtlas_{0:00}_01", character_type);
				loadNum++;
				
				this.entity.ResourceManager.GetResourceAsync<Sprite>(bundle_name, asset_name, (sp) =>
				{
					loadedCounter++;
				});

				yield return null;
			}
			// アクセサリー（アイコン用アセットバンドルがすでにロードされていないかチェック）
			if (card.accessories != null && card.accessories.Length > 0)
			{
				for( int i = 0; i < card.accessories.Length; i++ )
				{
					Accessorie ac = card.accessories[i];
					MasterAccessoryData acdata = MasterDataStore.GetAccessoryData(ac.master_id);
					bundle_name = String.Format("accessory/{0:0000}", acdata.unique_id);
					// The same padded unique id names both the bundle and the asset, for example
					// "accessory/0012" and "accessory_battle_0012".
					asset_name = String.Format("accessory_battle_{0:0000}", acdata.unique_id);
					loadNum++;
					
					this.entity.ResourceManager.GetResourceAsync<Sprite>(bundle_name, asset_name, (sp) =>
					{
						loadedCounter++;
					});
				
					yield return null;
				}
			}
		}

		// Holds the coroutine, and with it the move to LOAD_COMPLETE, until every requested
		// sprite's callback has run.
		yield return new WaitUntil(()=>loadedCounter == loadNum);
		
	}

	/// <summary>
	/// Loads common effect prefabs through ResourceController, yielding a frame between batches. It
	/// then fetches each deck card's character image and model through GameResourceManager.
	/// </summary>
	IEnumerator PreloadHeavyAssets()
	{

		//一回ロードすると参照が残って破棄しても開放されないリソースがある

				
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_001");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_002");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_003");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_004");
		yield return null;
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_005");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_006");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_007");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_008");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_009");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_010");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Common_011");
		yield return null;
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_002");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_001");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_002");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_003");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_004");
		// The Hit prefabs are listed again, partly in a different order; the calls are repeated,
		// not skipped.
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_001");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_002");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_003");
		ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_004");

		bool waitFlg = false;
		
		// With no deck, only the common effects are loaded.
		if(BattlePrepareController.quest.deck == null)
		{
			yield break;
		}
		foreach(BattleCardData card in BattlePrepareController.quest.deck.cards)
		{

			
			//カード画像 /Resources
			long card_id = card.base_info.master_id;
			MasterCardData cardData = MasterDataStore.GetCardData(card_id);
			if(cardData == null)
			{
				// A card with no master data is logged and skipped, and its model is still
				// requested below.
				Debug.LogError("Card Data is null card_id:"+card_id);
			}
			else
			{
				GameResourceManager.Instance.GetCardCharacterImage(cardData.image_id);
			}
			// One frame passes between the image request and the model request.
			yield return null;


			//キャラクターモデル　/Resources
			GameResourceManager.Instance.GetCharacterModel((int)card.base_info.character_type);
			yield return null;
		}

		// waitFlg is only ever false here, so this wait ends as soon as it is checked.
		yield return new WaitUntil(()=>waitFlg == false);
	}
	
}
}
