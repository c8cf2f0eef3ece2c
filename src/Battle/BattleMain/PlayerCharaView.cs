/*
 * Drives the on-screen behaviour of one player character in battle: animator flags for running,
 * attacking, facing, dying and damage; per-character attack effects and sounds; floating damage,
 * heal and miss counters; hit, guard and buff effects; the active-skill cut-in; a looping low-HP
 * blink; and skill-target highlighting. SetAttackAnimation must run before Attack, because the
 * effect prefabs and sound keys it stores in fields are what Attack spawns and plays; without them
 * Attack only sets the animator and invokes the callback. The pair field is fetched lazily in Walk
 * and GuardEffect, and ShowDamageCounter, Heal, Miss and ViewDamage read it, so one of those two
 * must have run first. SetUpAnimator replaces the animator's controller with an override built
 * from per-character clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Battle.BattleMain;
using Y3.Data;
using Y3;
using biscuit.Utils;
using Y3.Sound;
using Live2D.Cubism.Framework.Motion;
using UnityEngine.UI;
using System;
using System.Linq;
using UniRx;

using UniRx.Triggers;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
	public class PlayerCharaView : MonoBehaviour
	{

		/// <summary>
		/// Seconds from the start of the attack motion to the callback that starts the target's
		/// damage motion; also used by DelayDamage, and as the green and blue channel values of the
		/// PinchBlink tint.
		/// </summary>
		private const float delay	= 0.2f;							// 攻撃モーション開始から攻撃対象にモーション（ダメージ）開始まで
		
		//**********************************
		// Public
		//**********************************
		#region Public
		public Animator	mainAnimator;
		/// <summary>
		/// Origin for spawned attack and buff effects, tinted by Damage and PinchBlink, and bounced
		/// by AvoidUp.
		/// </summary>
		public SpriteRenderer	charaSprite;
		/// <summary>
		/// Only hidden here, by HidePinchFukidashi.
		/// </summary>
		public GameObject		fukidashi;
		public GameObject		activeSkillEnableEffect;
		public Image skillPointGauge; // スキルポイントのシグナル

		#endregion

		//**********************************
		// Private
		//**********************************
		#region Private
		private	bool			flip		= false;
		/// <summary>
		/// Attack effect loaded by LoadAttackPrefab; while null, Attack skips the effect and
		/// invokes its callback at once.
		/// </summary>
		private GameObject		prefObj		= null;
		/// <summary>
		/// Mirrored attack effect, spawned instead of prefObj while flip is true.
		/// </summary>
		private GameObject		prefObjFlip	;
		/// <summary>
		/// Sound played when a ranged projectile arrives; only some character types set it,
		/// otherwise it keeps its previous value, empty at start.
		/// </summary>
		private string			endAttack	= string.Empty;
		/// <summary>
		/// Sound played as the attack starts, for both melee and ranged attacks.
		/// </summary>
		private string			startAttack	= string.Empty;
		/// <summary>
		/// Snapshot of the enemy position taken when Attack is called, so the delayed projectile
		/// aims where the enemy stood at that moment.
		/// </summary>
		private Vector2			enemyPos;
		/// <summary>
		/// Snapshot of the enemy's hit height, added to enemyPos.y to aim the projectile above the
		/// enemy's base position.
		/// </summary>
		private float			hitEffectHeigh;

		/// <summary>
		/// Filled lazily from PlayerChara.Pair; used to position counters and guard effects.
		/// </summary>
		private PlayerPair		pair		= null;	        
		#endregion

		#region shortcut
		//チップの背景色
		private static Color32 SKILL_AREA_COLOR = new Color32( 0, 127, 255, 50 );
		//チップの講師の色
		private static Color SKILL_TARGET_COLOR = new Color( 0.5f, 0.5f, 1.0f );
		#endregion

		#region Parameter

		/// <summary>
		/// Handle of the running blink coroutine; non-null means blinking, which stops
		/// StartPinchBlink from starting a second loop.
		/// </summary>
		private Coroutine pinchBlink { get; set; }

		#endregion

		//**************************************************
		//攻撃アニメーションの設定
		//**************************************************
		public void SetAttackAnimation( PlayerChara chara)
		{
			// Results are stored in prefObj, prefObjFlip, startAttack and endAttack rather than
			// returned.
			LoadAttackPrefab( chara );
		}

		//**************************************************
		//移動アニメーションの設定
		//**************************************************
		public void Walk( bool on = true )
		{
			// Lazily caches the pair so later counter and guard calls can use it.
			if( pair == null ){
				pair = GetComponent<PlayerChara>().Pair;
			}
			mainAnimator.SetBool( "run", on );
		}

		//**************************************************
		//死亡アニメーションの設定
		//色を暗い感じにしたい 現状このメソッド呼ばない
		//**************************************************
		public void Die()
		{
			// The "die" flag is set only when the controller has more than eight clips, matching
			// the optional ninth Die_L override that SetUpAnimator adds.
			if (this.mainAnimator.runtimeAnimatorController.animationClips.Length > 8)
			{
				mainAnimator.SetBool( "die", true );
			}
		}

        #region アニメーション
        //**************************************************
        //アニメーション終了確認して終了する予定
        //とりあえず約0.2秒たったら終了
        //**************************************************
        public void Attack( PlayerChara pc, Enemy enemy, Action callback )
		{
            // Each early exit still invokes the callback, so a caller chaining damage on it is
            // never left waiting.
            if (enemy == null)
            {
                Debug.LogWarning("Attack enemy is null");
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            if (enemy.IsDead || pc.IsDead)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

			if (this.mainAnimator == null)
			{
				Debug.LogWarning("Missing MainAnimatior");
				if (callback != null)
				{
					callback();
				}
				return;
			}
			
			// The attack flag is set before the prefab check, so the motion plays even when no
			// effect is loaded.
			mainAnimator.SetBool( "attack", true );
			
			// Faces right when the enemy's x is greater; this also sets flip, which picks the
			// effect prefab below.
			Flip( enemy.Position.x > pc.Position.x );
			
			if (this.prefObj == null)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}


			// Melee path: the effect spawns at once and the callback fires after delay seconds,
			// independent of the effect's lifetime.
			if( !pc.isLongAttack ){
				//近距離攻撃
				BattleUtil.PlaySoundRx( startAttack );
				GameObject attackEffect = (GameObject)Instantiate( flip ? prefObjFlip : prefObj, charaSprite.transform.position,Quaternion.identity);
				// Parenting to the render root makes the effect move with the character; unlike
				// the ranged effect, this class does not destroy it.
				attackEffect.transform.SetParent(pc.CharaSpriteRenderRoot.transform);


				Observable.Timer(TimeSpan.FromSeconds(delay))
				.Subscribe(_ =>
				          {
			   	if (callback != null)
			   	{
				   	callback();
			   	}
				} );

			}else{
				//遠距離攻撃
				BattleUtil.PlaySoundRx( startAttack );
				enemyPos = enemy.Position;
				hitEffectHeigh = enemy.hitEffectHeigh;
				
				// Ranged path: the projectile spawns only after delay seconds, then flies to the
				// target.
				Observable.Timer(TimeSpan.FromSeconds(delay))
				.Subscribe(_ =>
				          {
					//キャラのレンダラーと同じ親に弾をぶら下げる このエフェクトは向きを考慮する必要がある
					GameObject attackEffect = (GameObject)Instantiate( flip ? prefObjFlip : prefObj, charaSprite.transform.position,Quaternion.identity);
					attackEffect.transform.SetParent(pc.CharaSpriteRenderRoot.transform);
					
					//キャラの位置から敵の方向を方向ベクトルとして求める　敵の位置は打つ
					Vector2 vec = (enemyPos - pc.Position).normalized;
					Vector2 enemyPosBust = new Vector2(enemyPos.x,enemyPos.y + hitEffectHeigh);
					float dis = Vector2.Distance(enemyPosBust, pc.Position);
					
					// Rotates the effect so its local up axis points along vec.
					attackEffect.transform.rotation = Quaternion.FromToRotation( Vector3.up, vec );
					// Flight time grows linearly with distance: a distance of 13 units gives 13 ×
					// 0.03846154 = 0.5 s, so with the linear ease the speed is about 26 units per
					// second.
					float TIME = 0.03846154f * dis; //条件で外ここだけ調整を入れている
					
					//tween finish
					attackEffect.transform.DOMove(enemyPosBust,TIME).SetEase( Ease.Linear ).OnComplete( () =>
					         {
						BattleUtil.PlaySound(endAttack);
						
						//ダメージモーションなどの呼び出し
						if (callback != null)
						{
							callback();
						}
						//バグを報告されたため、コメント外しました。
						Destroy(attackEffect);
					} );
				} );
			}
			
		}

		/// <summary>
		/// Maps the character type to a normal and a mirrored effect path plus sound keys.
		/// </summary>
		private void LoadAttackPrefab( PlayerChara pc )
		{
			string attackPath		= string.Empty;
			string attackPathFlip	= string.Empty;

			// A type not listed leaves both paths empty, so nothing is loaded and prefObj keeps
			// its earlier value.
			switch( pc.charaType ){

			case PlayerCharaType.YUUNA_YUUKI:										// 結城 友奈 (1)2015ハロウィン(中距離)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_001";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_017";
				startAttack		= SEList.battle_se_009;
				break;
			case PlayerCharaType.MIMORI_TOUGOU:										// 東郷 美森 (2)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_002";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_018";
				endAttack		= SEList.battle_se_007;
				startAttack		= SEList.battle_se_008;
				break;
			case PlayerCharaType.FUU_INUBOUSAKI:									// 犬吠埼 風 (3)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_003";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_019";
				startAttack		= SEList.battle_se_004;
				break;
			case PlayerCharaType.ITSUKI_INUBOUSAKI:									// 犬吠埼 樹 (4)2015ハロウィン(中距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_004";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_020";
				startAttack		= SEList.battle_se_014;				
				break;
			case PlayerCharaType.KARIN_MIYOSHI:										// 三好 夏凜 (5)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_005";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_021";
				startAttack		= SEList.battle_se_004;
				break;
			case PlayerCharaType.SUMI_WASIO:										// 鷲尾 須美 (6)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_006";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_022";	
				endAttack		= SEList.battle_se_012;
				startAttack		= SEList.battle_se_013;
				break;
			case PlayerCharaType.GIN_MINOWA:										// 三ノ輪 銀 (7)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_007";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_023";
				startAttack		= SEList.battle_se_010;	
				break;
			case PlayerCharaType.SONOKO_NOGI:										// 乃木 園子 (8)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_008";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_024";
				startAttack		= SEList.battle_se_006;
				break;
			case PlayerCharaType.WAKABA_NOGI:										// 乃木 若葉 (9)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_009";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_025";					
				startAttack		= SEList.battle_se_004;
				break;
			case PlayerCharaType.TAMAKO_DOI:										// 土居 球子 (10)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_010";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_026";			
				startAttack		= SEList.battle_se_004;
				break;
			case PlayerCharaType.ANZU_IYOJIMA:										// 伊予島 杏 (11)2015ハロウィン(長距離）
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_011";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_027";	
				endAttack		= SEList.battle_se_012;
				startAttack		= SEList.battle_se_013;
				break;
			case PlayerCharaType.CHIKAGE_KOORI:										// 郡 千景 (12)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_012";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_028";	
				startAttack		= SEList.battle_se_004;
				break;
			case PlayerCharaType.YUUNA_TAKASHIMA:									// 高嶋 友奈 (13)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_013";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_029";
				startAttack		= SEList.battle_se_009;
				break;
			case PlayerCharaType.UTANO_SHIRATORI:									// 白鳥 歌野 (14)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_014";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_030";
				startAttack		= SEList.battle_se_011;
				break;
			case PlayerCharaType.NOGI_SONOKO_JC:									// 乃木 園子
				// A bare folder path is non-empty, so a load is still attempted with it; its
				// result depends on ResourceController.
				attackPath		= "Effects/Prefabs/";
				attackPathFlip	= "Effects/Prefabs/";
				break;
			case PlayerCharaType.SEKKA_AKIHARA:										// 秋原 雪花 (17)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_015";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_031";				
				startAttack		= SEList.battle_se_006;
				break;
			case PlayerCharaType.NATSUME_KOHAGURA:									// 古波蔵 棗 (16)
				attackPath		= "Effects/Prefabs/Battle_Attack_Common_016";
				attackPathFlip	= "Effects/Prefabs/Battle_Attack_Common_032";				
				startAttack		= SEList.battle_se_005;
				break;
			case PlayerCharaType.HINATA_KAMISATO:									// 勇者18
				attackPath		= "Effects/Prefabs/";
				attackPathFlip	= "Effects/Prefabs/";
				break;
			case PlayerCharaType.MITO_FUJIMORI:										// 藤森 水都（19勇者）
				attackPath		= "Effects/Prefabs/";
				attackPathFlip	= "Effects/Prefabs/";
				break;

			}

			// Only a non-empty path triggers loading; both prefabs are then replaced together.
			if( attackPath != string.Empty ){
				prefObj = (GameObject)ResourceController.ResourcesLoad( attackPath );
				prefObjFlip = (GameObject)ResourceController.ResourcesLoad( attackPathFlip );
			}
		}

		//**************************************************
		//スキル発動時のアニメーション 再生してコールバック呼ぶ　終了　とりあえずここで壊されちゃう
		//**************************************************
		public GameObject ActiveSkill( PlayerChara pc, System.Action	endCallback )
		{
			
			// Loads and instantiates the cut-in prefab for every call; the returned object is
			// owned by the caller.
			GameObject effectPrefab = (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/Battle_Screen_Common_001" );

			GameObject demoObject = GameObject.Instantiate<GameObject>(effectPrefab);

            // The canvas is searched under this view's grandparent; if no child has that name, the
            // next line throws.
            Transform canvasTransform = this.transform.parent.parent.FindChild("CutIn2DCanvas");  // 変更する可能性あり
            
			canvasTransform.gameObject.SetActive( true );
			demoObject.transform.SetParent(canvasTransform);
			// Resetting local position and scale after reparenting centres the cut-in on the
			// canvas at unit scale.
			demoObject.transform.localPosition = Vector3.zero;
			demoObject.transform.localScale = Vector3.one;
			
			Texture2D bgTexture = null;
			int? cutsceneID = null;
			
			// Converts the skill info's numeric type to the cut-in enum.
			BattleCutinController.SkillType skillType = (BattleCutinController.SkillType)Enum.ToObject( typeof(BattleCutinController.SkillType), pc.activeSkill.info.skillType );
			
			// Only attack skills get a cutscene, whose ID is the numeric value of the character
			// type; other skill types pass null.
			if( skillType == BattleCutinController.SkillType.Attack ){
				cutsceneID = (int) pc.charaType;
			}
			Debug.LogWarning("cutsceneID:" + cutsceneID );
			
			MasterCardData	cardData = MasterDataStore.GetCardData( pc.cardId );
			
			// A missing card logs an error and leaves the background null; a missing sprite also
			// leaves it null but shows an error dialog.
			if( cardData == null ){
				Debug.LogError("Card Data is null card_id:" + pc.cardId );
				}else{
				//いらるすと
				GameResourceManager mng = SingletonMonoBehaviour<GameResourceManager>.Instance;
				Sprite sprite = mng.GetCardCharacterImage(cardData.image_id);
				if (sprite != null){
					bgTexture = sprite.texture;
				} else {
					BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "GetCardCharacterImage:image_id=" + cardData.image_id);
				}
			}
			
			BattleCutinController controller = demoObject.GetComponent<BattleCutinController>();
			// endCallback is handed to the cut-in controller, which decides when it is invoked.
			controller.Initialize(
				cutsceneID,
				bgTexture,
				skillType,
				pc.activeSkill.info.name,
				pc.activeSkill.info.skillLevel,
				endCallback
				);
			
			return demoObject;
	
		}

		private void ActiveSkillEndObjCallback( GameObject obj )
		{
		}
		#endregion

		/// <summary>
		/// Records the facing for attack prefab choice and guard mirroring; with no animator it
		/// returns early and flip keeps its old value.
		/// </summary>
		public void Flip( bool on )
		{
			

			if (this.mainAnimator == null)
			{
				return;
			}
			
			flip = on;
			
			mainAnimator.SetBool( "flip", on );
		}
		
		/// <summary>
		/// Triggers only the damage motion, with no tint, effect or counter.
		/// </summary>
		public void Kockback()
		{
			mainAnimator.SetTrigger("damage");
		}
		
		//**********************************
		//ダメージ モーション開始する
		//**********************************
		public void Damage( int damage, AttackCompatibitityType compati, float hpBarValue, bool isAnime = true , bool isCritical = false, bool isViewDamageCounter = true)
		{

			// The hit effect and sound play even for zero damage.
			Hit(compati);


			//ダメージが０じゃないなら
			if(damage != 0){
				// The tint and damage trigger run only for nonzero damage with isAnime set.
				if( isAnime ){
					// Orange tint for 0.1 s, then restored to opaque white.
					charaSprite.color = new Color(1f, 0.5f, 0f);

					StartCoroutine(BattleUtil.DelayMethod(0.10f,
						()=>{
					charaSprite.color = new Color(1f, 1f, 1f,1f);
						})
					);
					
					mainAnimator.SetTrigger("damage");
				}
			}
			// hpBarValue is not used here; the counter is the only display of the number.
			if( isViewDamageCounter ){
				ViewDamage( damage, compati, isCritical );
			}
		}
		
		//**************************************************
		//ダメージカウンターのみ表示する
		//**************************************************
		public void ShowDamageCounter( int damage ){
			// Shown as a normal, non-critical hit, at a random 0 to 1.2 unit offset to the right
			// of the pair.
			DamageCounter dc = DamageCounter.Get();
			dc.Damaged(damage,AttackCompatibitityType.NORMAL, false, true);
			dc.transform.position = pair.transform.position + new Vector3(UnityEngine.Random.Range(0, 1.2f),0f); // 2015.2.20 ランダムの0~1.2追加
		}

		//**************************************************
		//ヒット時の煙
		//**************************************************
		public void Hit( AttackCompatibitityType compati ){

			// A new smoke effect is loaded and instantiated on each call, parented to this view.
			GameObject		prefab		= (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/Battle_Common_Hit_001" );
			GameObject		hitEffect	= (GameObject)Instantiate( prefab ,transform.position,Quaternion.identity);
			hitEffect.transform.SetParent(transform);

			// A GOOD matchup adds a second effect on top of the smoke.
			if( compati == AttackCompatibitityType.GOOD ){//右左うまい場合
				GoodHit();
			}
			BattleUtil.PlaySoundRx (SEList.battle_se_030);


		}

		//**************************************************
		//相性良 うまいエフェクト
		//**************************************************
		public void GoodHit(){

			GameObject		prefab		= (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/Battle_Common_Hit_003" );
			GameObject		hitEffect	= (GameObject)Instantiate( prefab ,transform.position,Quaternion.identity);
			hitEffect.transform.SetParent(transform);
		}

		//**************************************************
		//ダメージを与える 少し遅らせるときはこっち 
		//**************************************************
		public void DelayDamage( int damage, AttackCompatibitityType compati, float hpBar )
		{
			// Waits the same delay as Attack's callback, then calls Damage with its defaults:
			// animation on, not critical, counter shown.
			StartCoroutine(BattleUtil.DelayMethod(delay,()=>{
				Damage( damage, compati, hpBar );
			}));
		}

		//**************************************************
		//攻撃力が上がったときのアニメーション
		//**************************************************
		public void IncreaseAttack()
		{
			GameObject effectPref = (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/BATTLE_SKILL_UNIT_001" );
			// Spawned one unit below the sprite and parented to this view.
			GameObject particle = (GameObject)Instantiate( effectPref, charaSprite.transform.position + Vector3.down, Quaternion.identity );
			particle.transform.SetParent( transform );
		}

		//**************************************************
		// ミスしたときの表現
		//**************************************************
		public void Miss(){

			// Shows a zero counter; the position reads pair before GuardEffect can fill it, so
			// pair must already be set.
			DamageCounter dc = DamageCounter.Get();
			dc.Damaged(0, AttackCompatibitityType.NORMAL, false, true);
			dc.transform.position = pair.transform.position + new Vector3(UnityEngine.Random.Range(0, 1.2f),0f); // 2015.2.20 ランダムの0~1.2追加

			GuardEffect();

			BattleUtil.PlaySoundRx(SEList.battle_se_036);
		}

		//**************************************************
		//ガードのエフェクト PFからPrefabに直してみる
		//**************************************************
		private void GuardEffect(){

			//このスクリプト持っている人以外は存在しないのですこしづらすがここに入れる
			if( pair == null ){
				// Lazily caches the pair, as Walk does.
				pair = GetComponent<PlayerChara>().Pair;
			}

			GameObject		prefab		= (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/Battle_Common_Unit_023" );
			GameObject		go			= (GameObject)Instantiate( prefab ,pair.transform.position,Quaternion.identity);
			go.transform.SetParent(pair.transform);
			// Zeroing the local position places the effect exactly on the pair.
			go.transform.localPosition = Vector3.zero;
			
			// Mirrors the effect horizontally while the character faces the other way.
			if( flip ){
				go.transform.localScale = new Vector3( -1.0f, 1.0f, 1.0f );
			}else{
				go.transform.localScale = Vector3.one;
			}

			int depthBase = 10000;
			// Lower characters draw in front: at y = 2.5 the order is 10000 + (10000 − 2500) =
			// 17500, at y = 3.0 it is 17000.
			int sortingOrderFinish = depthBase + (depthBase - Mathf.FloorToInt( pair.transform.position.y * 1000f )); // 2015.5.8 Paticle もうちょっと手前に出して欲しい
			ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
			
			// Every particle renderer and sprite in the effect gets the same layer and order, so
			// the effect sorts as one piece among characters.
			foreach( ParticleSystem particle in particles ){

				Renderer renderer = particle.GetComponent<Renderer>();
				renderer.sortingLayerName = "Chara";
				renderer.sortingOrder = sortingOrderFinish;
			}

			SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer>();
			foreach( SpriteRenderer sprite in sprites ){
				sprite.sortingLayerName = "Chara";
				sprite.sortingOrder = sortingOrderFinish;
			}
		}

		//**************************************************
		//HPが回復するエフェクト
		//**************************************************
		public void Heal( int amount ){

			Debug.Log ("Heal:" + amount, gameObject);
			DamageCounter dc = DamageCounter.Get();
			dc.Healed(amount);
			// Uses the same random right-hand offset as the damage counters; pair must already be
			// set.
			dc.transform.position = pair.transform.position + new Vector3(UnityEngine.Random.Range(0, 1.2f),0f); // 2015.2.20 ランダムの0~1.2追加
		}

		//**************************************************
		//ダメージ数の表示
		//**************************************************
		private	void ViewDamage( int damage, AttackCompatibitityType compati, bool isCritical = false )
		{
			DamageCounter dc = DamageCounter.Get();
			dc.Damaged(damage,compati, isCritical, true);
			dc.transform.position = pair.transform.position + new Vector3(UnityEngine.Random.Range(0, 1.2f),0f); // 2015.2.20 ランダムの0~1.2追加

			// Zero or negative damage also shows the guard effect.
			if( damage <= 0 )
			{
				GuardEffect();
			}
		}

		//*********************************************************************
		//アニメーションコントローラーのセッティング
		//*********************************************************************
		public void SetUpAnimator( int num )
		{
			
			// Wraps the current controller in an override controller, so the state machine stays
			// and only the clips change.
			AnimatorOverrideController controller = new AnimatorOverrideController();
			controller.runtimeAnimatorController = mainAnimator.runtimeAnimatorController;
			
			// Overrides are assigned by index, so the base controller's clip order must match the
			// names below, including Attack_R before Attack_L.
			AnimationClipPair[] clip_pairs = controller.clips;
			
			GameResourceManager manager = BattleMainSceneController.GameController.ResourceManager;
			// For num 3 the bundle prefix is "battle/character_03" plus the suffix, and clip names
			// start with "BattleCharacterMotion_03_01_".
			string prefix = string.Format("battle/character_{0:00}", num) + BattleConstants.ResourceSuffix();
			string name = string.Format("BattleCharacterMotion_{0:00}_01_", num);
			clip_pairs[0].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Idle_L");
			clip_pairs[1].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Idle_R");
			clip_pairs[2].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Run_L");
			clip_pairs[3].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Run_R");
			clip_pairs[4].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Attack_R");
			clip_pairs[5].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Attack_L");
			clip_pairs[6].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Damage_R");
			clip_pairs[7].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Damage_L");
			// The ninth clip exists only when the base controller has more than eight clips.
			if (clip_pairs.Length > 8)
			{
				clip_pairs[8].overrideClip = manager.GetResource<AnimationClip>(prefix, name + "Die_L");
			}
			
			// Writing the array back applies the overrides.
			controller.clips = clip_pairs;

			mainAnimator.runtimeAnimatorController = controller;
		}

		//**********************************************************
		//HPが一定未満になったときの表現 春祭向け
		//**********************************************************
		public void ShowPinchFukidashi(){

		}

		//**********************************************************
		//HPが一定未満になったときの表現 バグ対応 調査中
		//**********************************************************
		public void HidePinchFukidashi(){

			// Only hides the balloon; nothing here shows it.
			fukidashi.SetActive( false );
			
		}

		//**********************************************************
		// 2015.6.12 別の人に触っている時 SPスキルWindowだしたときにする
		//**********************************************************
		public void StartPinchBlink(){
			// Does nothing while a blink is running, so the sound plays once per start.
			if( pinchBlink != null ){
				return;
			}
			
			//ここSE
			BattleUtil.PlaySound(SEList.battle_se_003);
			
			pinchBlink = StartCoroutine( PinchBlink() );
		}

		private IEnumerator PinchBlink(){
			// Loops until StopPinchBlink stops it: 0.3 s reddish tint (1, 0.2, 0.2), then 0.7 s
			// white, a one-second cycle.
			while( true ){ // ずっとやる
				
				charaSprite.color = new Color( 1.0f, delay, delay );
				yield return new WaitForSeconds( 0.3f );
				charaSprite.color = Color.white;

				yield return new WaitForSeconds( 0.7f );

				Debug.Log( "<color=yellow>pinch</color>" );
			}//while
		}

		//**********************************************************
		// 2015.6.12 別の人に触っているときSPスキルWidnowをとじたとき
		//**********************************************************
		public void StopPinchBlink(){
			// Restores white because the coroutine may be stopped in the middle of its tinted
			// phase.
			if( pinchBlink != null ){
				StopCoroutine( pinchBlink );
				pinchBlink = null;
				charaSprite.color = Color.white;
			}
		}

		//**********************************************************
		// ステージスキル発動時のエフェクト（キャラの胸から出る光）
		//**********************************************************
		public void ShowStageSkillEffect(){

			//見つからないvvvIsDeadAndRevivalするとエラー
			GameObject prefab = (GameObject)ResourceController.ResourcesLoad( "Effects/Prefabs/Battle_Common_Unit_003" );
			// Parented to the sprite at creation, then placed half a unit below the sprite's
			// origin at unit local scale.
			GameObject particle = (GameObject)Instantiate( prefab, charaSprite.transform.position, Quaternion.identity, charaSprite.transform );
			particle.transform.localScale = Vector3.one;
			particle.transform.localPosition = new Vector3( 0.0f, -0.5f, 0.0f );
		}

		//**********************************************************
		// チップを移動させたとき移動するキャラが行けるエリアを表示する
		//**********************************************************
		public void ShowAttackArea( PlayerChara pc, Vector2 position, GameObject dragChara ){
			
			// Forwards to the character; position and dragChara are not read.
			pc.ShowAttackArea();
		}

		public void ShowActiveSkillNotice( PlayerChara skillUser )
		{
			// Returns silently when any link in the chain is null or there are no parts.
			if( skillUser == null || skillUser.activeSkill == null || skillUser.activeSkill.info == null || skillUser.activeSkill.info.parts == null || skillUser.activeSkill.info.parts.Count <= 0 ){
				return;
			}

			// Only the first part is used; ToArray copies the collection just to index it.
			SkillPartInfo partInfo = skillUser.activeSkill.info.parts.ToArray()[0]; //チップの情報を保持
			skillUser.skillSearchAreaCtr.ShowRender( SkillSearchAreaBase.SkillType.ACTIVE );
			// Highlights the targets in a light blue.
			BattleUtil.PaintSkillTargets( skillUser, partInfo, SKILL_TARGET_COLOR );
		}

		public void HideActiveSkillNotice( PlayerChara skillUser )
		{
			// Only activeSkill is checked here, so info must be non-null and parts must have at
			// least one entry.
			if( skillUser.activeSkill == null ){
				return;
			}
			
			SkillPartInfo partInfo = skillUser.activeSkill.info.parts.ToArray()[0]; //チップの情報を保持
			// Clears the paints before hiding the area, the reverse of the order used in
			// ShowActiveSkillNotice.
			BattleUtil.ClearAllPaints( skillUser, partInfo );
			skillUser.skillSearchAreaCtr.HideRender( SkillSearchAreaBase.SkillType.ACTIVE );
		}


        public void AvoidUp()
        {
            // One jump 0.3 units high over 1 s, landing back on the same local position.
            charaSprite.transform.DOLocalJump( charaSprite.transform.localPosition, 0.3f, 1, 1f ).SetEase( Ease.Linear );
        }
	}
}
