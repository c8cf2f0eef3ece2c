/*
 * Drives an enemy's on-screen presentation: animator flags, hit, knockback and death effects,
 * damage and heal counters, exp and SP drops that fly to a player pair or skill gauge, treasure
 * box drops, and the enemy skill cut-in. Effects are loaded by path through ResourceController or
 * EffectCreator and then instantiated. Several methods read hitEffectHeigh from the Enemy
 * component on the parent transform, so the view must be a child of an Enemy object. The drop
 * animations run their coroutines on FieldManager.Instance. They are therefore driven by that
 * object and keep running if this enemy's GameObject is deactivated or destroyed.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using biscuit;
using DG.Tweening;
using Y3;
using Y3.Scene;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Battle.BattleMain
{
	public class EnemyView : MonoBehaviour
	{
		public EnemyView()
		{
		}

		public Animator mainAnimator {
			get;
			set;
		}

		public GameObject skillArea {
			get;
			set;
		}

		/// <summary>
		/// Clears warn and run before setting attack, so at most one of the three animator bools is
		/// true. The callback fires after a fixed 0.5 s, whatever the clip length. The coroutine
		/// runs on this object, so disabling it first means the callback is never called.
		/// </summary>
		public void Attack(Action callback)
		{
			mainAnimator.SetBool("warn", false);
			mainAnimator.SetBool("run", false);
			mainAnimator.SetBool("attack", true);
			StartCoroutine(AttackWait(callback));
		}

		private IEnumerator AttackWait(Action callback)
		{
			yield return new WaitForSeconds(0.5f);
			callback();
		}

		public void Run()
		{
			mainAnimator.SetBool("warn", false);
			mainAnimator.SetBool("attack", false);
			mainAnimator.SetBool("run", true);
		}

		public void Warn()
		{
			mainAnimator.SetBool("attack", false);
			mainAnimator.SetBool("run", false);
			mainAnimator.SetBool("warn", true);
		}
		
		/// <summary>
		/// Clears all three bools and sets none, which leaves the animator in its default state.
		/// </summary>
		public void Stay()
		{
			mainAnimator.SetBool("attack", false);
			mainAnimator.SetBool("run", false);
			mainAnimator.SetBool("warn", false);
		}

		/// <summary>
		/// A double attack spawns hit effect 002, otherwise 001. GOOD compatibility also spawns
		/// effect 003 through GoodHit at the same height. Both are parented to this transform, so
		/// they follow the enemy.
		/// </summary>
		public void Hit(bool doubleAttack, AttackCompatibitityType compati)
		{
			GameObject eff = null;
			if ( doubleAttack ) {
				eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_002");
			} else {
				eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_001");
			}
			
			// The parent's Enemy component is looked up on every hit to get the vertical offset
			// for the effect.
			Vector3 spos = new Vector3(transform.position.x, transform.position.y + transform.parent.GetComponent<Enemy>().hitEffectHeigh, transform.position.z);
			GameObject effObj = (GameObject)Instantiate(eff, spos, Quaternion.identity);
			effObj.transform.SetParent(transform);
			if ( compati == AttackCompatibitityType.GOOD ) {
				GoodHit ();
			}		
		}
		public void GoodHit()
		{
			GameObject eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_003");
			Vector3 spos = new Vector3(transform.position.x, transform.position.y + transform.parent.GetComponent<Enemy>().hitEffectHeigh, transform.position.z);
			GameObject effObj = (GameObject)Instantiate(eff, spos, Quaternion.identity);
			effObj.transform.SetParent(transform);
		}

		/// <summary>
		/// The knockback effect is not parented, so it stays where it spawns. When isLeft is false
		/// it is mirrored with an x scale of −1.
		/// </summary>
		public void KnockbackEffect(bool isLeft)
		{
			GameObject eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_004");
			Vector3 spos = new Vector3(transform.position.x, transform.position.y + transform.parent.GetComponent<Enemy>().hitEffectHeigh, transform.position.z);
			GameObject effObj = (GameObject)Instantiate(eff, spos, Quaternion.identity);
			effObj.transform.localScale = isLeft ? Vector3.one : new Vector3 (-1, 1, 1);

			// Billboard particles face the camera whatever the negative scale, so each enabled
			// billboard renderer is switched to local alignment and turned 180° around Y to show
			// mirrored.
			if (!isLeft)
			{
				ParticleSystem[] systems = effObj.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem system in systems)
				{
					var render = system.GetComponent<ParticleSystemRenderer>();
					if (render.renderMode == ParticleSystemRenderMode.Billboard && render.enabled == true)
					{
						render.alignment = ParticleSystemRenderSpace.Local;
						render.transform.Rotate(new Vector3(0f,180f,0f));
					}
				}
			}
		}

		public void ShowActiveSkillNotice(Enemy skillUser)
		{
			skillUser.skillSearchAreaCtr.ShowRender (SkillSearchAreaBase.SkillType.ACTIVE);
		}
		
		public void HideActiveSkillNotice(Enemy skillUser)
		{
			skillUser.skillSearchAreaCtr.HideRender (SkillSearchAreaBase.SkillType.ACTIVE);
		}

		/// <summary>
		/// A boss gets death effect 003, any other enemy 002, placed in world space. The explosion
		/// effect 004 is first created as a child so that it snaps to local zero. It is then
		/// re-parented to the grandparent so it neither moves nor is destroyed with this view.
		/// </summary>
		public void Death(bool isBoss, EnemySizeType sizeType)
		{
			GameObject eff = null;
			if ( isBoss ) {
				eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_003");
			} else {
				eff = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_002");
			}
			
			GameObject effObj = Instantiate(eff, transform.position, Quaternion.identity) as GameObject;
			FrontParticle(effObj);
			BattleUtil.PlaySoundRx(SEList.battle_se_088);
			
			GameObject explodeObj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Death_004");
			GameObject eeff = (GameObject)Instantiate(explodeObj, transform.position, Quaternion.identity, transform);
			eeff.transform.localPosition = Vector3.zero;
			FrontParticle(eeff);
			eeff.transform.SetParent(transform.parent.parent);

			//爆発エフェクト追加
			EnemyExplosionController component = eeff.GetComponent<EnemyExplosionController>();
			// Any size other than MEDIUM or LARGE falls back to the small explosion.
			switch (sizeType)
			{
				case EnemySizeType.SMALL:
					component.OnExplodeS();
					break;
				case EnemySizeType.MEDIUM:
					component.OnExplodeM();
					break;
				case EnemySizeType.LARGE:
					component.OnExplodeL();
					break;
				default:
					component.OnExplodeS();
					break;
			}
		}

		/// <summary>
		/// Only components found by GetComponentsInChildren are changed, which by default means
		/// active children. Both particle and sprite renderers get the CharaFront sorting layer.
		/// </summary>
		void FrontParticle(GameObject obj)
		{
			//パーティクルを敵エフェクトのレイヤーに変更する
			ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem system in systems)
			{
				Renderer renderer = system.GetComponent<Renderer>();
				renderer.sortingLayerName = "CharaFront";
			}
			
			//ここから、画像ベースのエフェクトをプレイヤーキャラクターのレイヤーに変更する
			SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer sprite in renderers)
			{
				sprite.sortingLayerName = "CharaFront";
			}
		}

		/// <summary>
		/// A miss is shown as a counter of 0 with NORMAL compatibility, plus a sound.
		/// </summary>
		public void Miss()
		{
			ShowDamageCounter (0, AttackCompatibitityType.NORMAL, false);
			BattleUtil.PlaySound (SEList.battle_se_037);
		}

		public void Damage(int damage, AttackCompatibitityType compati, float hpBar, bool isCritical = false)
		{
			mainAnimator.SetTrigger ("damage");
			ShowDamageCounter (damage, compati, isCritical);
		}
		
		/// <summary>
		/// Waits 0.2 s on this object's coroutine, then plays the damage trigger and counter.
		/// </summary>
		public void DelayDamage(int damage, AttackCompatibitityType compati, float hpBar, bool isCritical = false)
		{
			StartCoroutine(BattleUtil.DelayMethod(0.2f, () => {
				Damage (damage, compati, hpBar, isCritical); 
			}));
		}

		public void ShowDamageCounter(int damage)
		{
			ShowDamageCounter (damage, AttackCompatibitityType.NORMAL, false);
		}
		
		/// <summary>
		/// The counter is placed at the enemy's position plus a random x offset from 0 to 1.2, at
		/// the same height, so repeated hits don't stack exactly.
		/// </summary>
		private void ShowDamageCounter(int damage, AttackCompatibitityType compati, bool isCritical = false)
		{			
			DamageCounter dc = DamageCounter.Get();
			dc.Damaged(damage, compati, isCritical, false);
			dc.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(0.0f, 1.2f), 0);
		}

		/// <summary>
		/// Unlike damage, the heal counter is positioned from local coordinates scaled by 100. For
		/// example, local position (2, 1) with a random offset of 0.6 gives counter local position
		/// (260, 100).
		/// </summary>
		public void Heal(int diff)
		{
			Debug.Log("Heal:" + diff, gameObject);
			DamageCounter dc = DamageCounter.Get();
			Vector3 pos = this.transform.localPosition + new Vector3(UnityEngine.Random.Range(0.0f, 1.2f), 0);

			dc.Healed(diff);
			dc.transform.localPosition = pos * 100;
		}
		
		/// <summary>
		/// animeEndFunc is called right away for NONE and after the flight ends for EXP or SP. It
		/// is not called when PlayerManager is missing, when the pair is gone, or for any other
		/// drop type, so callers must not depend on it in every case.
		/// </summary>
		public void ViewDropExpPoint(float point, DropExpType expType, int pairId, Vector3 spos, Action animeEndFunc)
		{
			if (PlayerManager.Instance == null)
			{
				return;
			}

			if (expType == DropExpType.NONE)
			{
				if (animeEndFunc != null) animeEndFunc();
				return;
			}
			
			string targetObj = string.Empty;
			if (!PlayerManager.Instance.Pairs.ContainsKey(pairId))
			{
				//ここはペアが死んだ場合などで入る（敵撃破漏れとか）
				Debug.Log("Target Pair Dead:pairId=" + pairId);
				return; 
			}

			// EXP flies to 2 units below the pair's position, and SP flies to the current skill
			// gauge position from the battle UI.
			Vector3 endPos = PlayerManager.Instance.Pairs[pairId].Position;
			switch (expType)
			{
				case DropExpType.EXP:
					targetObj = "Effects/Prefabs/Battle_Common_Common_003";
					endPos.y -= 2;
					break;
				case DropExpType.SP:
					targetObj = "Effects/Prefabs/Battle_Common_Common_004";
					endPos = BattleMainSceneController.GameController.battleUI.GetCurrentSAPosition();
					break;
			}

			if (targetObj == string.Empty) return;
			
			//親オブジェクトの下にエフェクトを出さないと後始末ができない
			GameObject parentObj = new GameObject();
			parentObj.transform.SetParent(FieldManager.Instance.effectCanvas.transform);
			// The effect sits at the parent's local zero, so the later tween moves the parent and
			// the effect goes with it.
			parentObj.transform.position = spos;

			GameObject obj = EffectCreator.Create(targetObj);
			obj.transform.SetParent(parentObj.transform);
			obj.transform.localPosition = Vector3.zero;

			switch (expType)
			{
				case DropExpType.EXP:
					// EXP points pick one of five effect levels: 40 gives 1, 100 gives 2, 150
					// gives 3, 400 gives 4, and 401 gives 5.
					int lvTmp = 1;
					if (point <= 40)
						lvTmp = 1;
					else if (point <= 100)
						lvTmp = 2;
					else if (point <= 200)
						lvTmp = 3;
					else if (point <= 400)
						lvTmp = 4;
					else
						lvTmp = 5;
					obj.GetComponent<DanExpDropController>().Initialize(lvTmp);
					break;
				case DropExpType.SP:
					// SP points pick one of four levels: 1 gives 1, 2 gives 2, 10 gives 3, and 11
					// gives 4.
					int iLvTmp = 1;
					if (point <= 1)
						iLvTmp = 1;
					else if (point <= 3)
						iLvTmp = 2;
					else if (point <= 10)
						iLvTmp = 3;
					else
						iLvTmp = 4;
					obj.GetComponent<SkillExpDropController>().Initialize(iLvTmp);

					// The SP effect flies to a UI gauge, so its particles are moved to the UI
					// sorting layer at order 400.
					foreach (ParticleSystem system in obj.GetComponentsInChildren<ParticleSystem>())
					{
						var renderer = system.GetComponent<Renderer>();
						renderer.sortingLayerName = "UI";
						renderer.sortingOrder = 400;
					}
					break;
			}


			FieldManager.Instance.StartCoroutine(AnimatorEndCheck(expType, parentObj, obj, endPos, animeEndFunc));
		}
		
		/// <summary>
		/// The flight time scales with distance. For EXP the code first waits until layer 0 of the
		/// effect's animator passes normalizedTime 1, then moves for distance × 0.05 s (20 units
		/// takes 1 s). SP starts at once and moves for distance × 0.1 s (20 units takes 2 s). In
		/// both cases animeEndFunc runs on arrival, before the delayed cleanup.
		/// </summary>
		private IEnumerator AnimatorEndCheck(DropExpType expType, GameObject parentObj, GameObject obj, Vector3 endPos, Action animeEndFunc)
		{
			float dis = Vector3.Distance(parentObj.transform.position, endPos);
			Debug.Log("dis:" + dis);
			if (expType == DropExpType.EXP)
			{
				Animator animator = obj.GetComponent<Animator>();
				while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				{
					yield return null;
				}
				
				parentObj.transform.DOMove(endPos, dis * 0.05f).SetEase(Ease.InQuint).OnComplete(() => {
					//経験値ゲージに着弾後、少し待ってエフェクトオブジェクトを消去する
					DOVirtual.DelayedCall(0.5f, () => {
						obj.GetComponent<EffectDestroyer2>().Destroy();
						Destroy(parentObj);
					});
					
					if (animeEndFunc != null) animeEndFunc();
				});
			}
			else if (expType == DropExpType.SP)
			{
				parentObj.transform.DOMove(endPos, dis * 0.1f).SetEase(Ease.InQuint).OnComplete(() => {
					//エフェクトを表示しきるまで待った後にエフェクトを消去する
					//Animationがないと、Playして最後のエフェクトが消えるまでが計算しがたいため、手動で調整する
					DOVirtual.DelayedCall(0.3f, () => {
						// 0.3 s after arrival the particles stop emitting, and 1.7 s after arrival
						// the effect and its parent are destroyed, which leaves time for the last
						// particles to fade.
						ParticleSystem[] system = obj.GetComponentsInChildren<ParticleSystem>();
						if (system != null && system.Length > 0)
							system.ToList().ForEach(e => e.Stop());
					});
					DOVirtual.DelayedCall(1.7f, () => {
						obj.GetComponent<EffectDestroyer2>().Destroy();
						Destroy(parentObj);
					});
					
					if (animeEndFunc != null) animeEndFunc();
				});
			}
		}

		/// <summary>
		/// Only type 1 (silver) and type 2 (gold) produce an effect. Any other positive value
		/// passes the first check and then returns at the empty-path check. The box UI is shown at
		/// once, but its count changes only when the effect arrives.
		/// </summary>
		public void ViewDropBox(long dropBoxType)
		{
			if (dropBoxType <= 0)
			{
				return;
			}
			
			string targetObj = string.Empty;
			Vector3 endPos = Vector3.zero;
			switch (dropBoxType)
			{
				case 1:
					targetObj = "Effects/Prefabs/Battle_Common_Common_001";
					BattleMainSceneController.GameController.battleUI.silverBox.SetShow(true);//演出用に表示のみ行う
					endPos = BattleMainSceneController.GameController.battleUI.silverBox.transform.position;
					break;
				case 2:
					targetObj = "Effects/Prefabs/Battle_Common_Common_002";
					BattleMainSceneController.GameController.battleUI.goldBox.SetShow(true);//演出用に表示のみ行う
					endPos = BattleMainSceneController.GameController.battleUI.goldBox.transform.position;
					break;
			}

			if (targetObj == string.Empty) return;

			GameObject obj = EffectCreator.Create(targetObj);
			obj.transform.SetParent(FieldManager.Instance.effectCanvas.transform);
			obj.transform.position = transform.position;

			Animator animator = obj.GetComponent<Animator>();
			FieldManager.Instance.StartCoroutine(AnimatorEndCheck(animator, endPos, dropBoxType));
		}
		
		/// <summary>
		/// After the drop animation ends, the effect scales to one and moves to the box in parallel
		/// over 0.5 s. When the move completes, the matching box count on the game controller goes
		/// up by 1 and the UI number is updated. The effect is destroyed 0.5 s later.
		/// </summary>
		private IEnumerator AnimatorEndCheck(Animator animator, Vector3 endPos, long dropBoxType)
		{
			while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			Sequence myseq = DOTween.Sequence();
			myseq.Append(animator.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InQuint));
			myseq.Join(animator.transform.DOMove(endPos, 0.5f).SetEase(Ease.InQuint).OnComplete(() => {
				switch (dropBoxType)
				{
					case 1:
						BattleMainSceneController.GameController.GetSilverBoxCount++;
						BattleMainSceneController.GameController.battleUI.silverBox.SetNum(BattleMainSceneController.GameController.GetSilverBoxCount);
						break;
					case 2:
						BattleMainSceneController.GameController.GetGoldBoxCount++;
						BattleMainSceneController.GameController.battleUI.goldBox.SetNum(BattleMainSceneController.GameController.GetGoldBoxCount);
						break;
				}

				DOVirtual.DelayedCall(0.5f, () => {
					animator.GetComponent<EffectDestroyer2>().Destroy();
				});
			}));
			myseq.Play();
		}


		/// <summary>
		/// Creates the skill cut-in under the UI canvas at its origin, using the cut-in image for
		/// this enemy's enemyType and the name and detail of its activeSkill. endCallback is passed
		/// to the cut-in controller, and the instance is returned to the caller.
		/// </summary>
		public GameObject ActiveSkill(Enemy pc, Action endCallback)
		{
			GameObject obj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Screen_Common_003");

			GameObject effObj = Instantiate(obj);
			effObj.transform.SetParent(FieldManager.Instance.uiCanvas.transform);
			effObj.transform.localPosition = Vector3.zero;
			effObj.transform.localScale = Vector3.one;

			Texture2D texture2d = null;

			Sprite s = GameResourceManager.Instance.GetEnemyCutinImage(pc.enemyType);
			texture2d = s.texture;

			BattleCutinController.SkillType skillType = (BattleCutinController.SkillType)Enum.ToObject(typeof(BattleCutinController.SkillType), pc.activeSkill.info.skillType);
			BattleEnemyCutinController bcController = effObj.GetComponent<BattleEnemyCutinController>();
			bcController.Initialize(texture2d, pc.activeSkill.info.name, pc.activeSkill.info.detail, endCallback);
			return effObj;
		}
	}
}
