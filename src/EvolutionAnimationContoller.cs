/*
 * Drives the card evolution cutscene. When the scene is loaded with an EvolutionAnimationData,
 * Initialize reads the old and new card masters into the image ids, the character id, the
 * evolution rank and its limit. Setup then loads the character model, assigns both card sprites
 * and lays out the rank marks offscreen. A full-screen tap moves on to the evolution result scene
 * only while the second clip is playing and after MotionEnd has set isAnimEnd.
 */
using biscuit.Utils;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Y3;
using Y3.Card.Evolution;
using Y3.Data;
using Y3.Scene;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;

public class EvolutionAnimationContoller : CutsceneControllrtBase
{
	/// <summary>
	/// Compared with the Animator's current clip on each tap; a tap can advance the scene only
	/// while this clip plays.
	/// </summary>
	private const string AnimName2 = "EvolutionAnimationScene_ani_2";
	public long BeforeCardID;
	public long AfterCardID;

	/// <summary>
	/// Master id of the evolved card, used to pick the evolution voice in EvoRankEffectStart.
	/// </summary>
	private long cardMasterId;

	[SerializeField]
	private int evoRank = 0;

	[SerializeField]
	private int evoRankMax;

	/// <summary>
	/// The setter drops any value above evoRankMax and only logs it, so evoRankMax must be set
	/// first; e.g. with a max of 3, assigning 4 leaves evoRank unchanged.
	/// </summary>
	public int EvoRank
	{
		set
		{
			if (value <= evoRankMax)
			{
				evoRank = value;
			}
			else
			{
				Debug.Log("進化ランクが枠より大きいです");
			}
		}
		get { return evoRank; }
	}

	public int EvoRankMax
	{
		set { evoRankMax = value; }
		get { return evoRankMax; }
	}

	[SerializeField]
	private GameObject parFlower;

	[SerializeField]
	private float parFlowerRollSpeed;

	[SerializeField]
	private Transform CharaModelPos;
	
	[SerializeField]
	private Image beforeCardImage;

	[SerializeField]
	private Image afterCardImage;

	[SerializeField]
	private GameObject[] evoRankMarkFrame;
	
	[SerializeField]
	private GameObject[] evoRankMarkEffect;
	
	[SerializeField]
	private GameObject[] evoRankMarkImage;
	
	[SerializeField]
	private RectTransform evoRankEffectRootPos;
	
	[SerializeField]
	private GameObject cardBgEffect;
	
	[SerializeField]
	private GameObject cardKirakira;

	[SerializeField]
	int charaID;

	/// <summary>
	/// Set by MotionEnd; until then a tap during the second clip does nothing.
	/// </summary>
	private bool isAnimEnd;

	/// <summary>
	/// Hides every rank frame and mark before Setup decides which ones to show, and loads the two
	/// common battle bundles that OnUnload releases.
	/// </summary>
	void Awake()
	{
		for (int i = 0; i < evoRankMarkFrame.Length; i++ )
		{
			evoRankMarkFrame[i].SetActive(false);
		}
		for (int i = 0; i < evoRankMarkImage.Length; i++)
		{
			evoRankMarkImage[i].SetActive(false);
		}

		var ResLoader = SingletonMonoBehaviour<GameResourceManager>.Instance;
		ResLoader.LoadAssetBundle("battle/character_common");
		ResLoader.LoadAssetBundle("battle/model_common");
	}

	private void Start()
	{
		// In any scene other than the evolution scene, and with debugFlag on, the controller sets
		// itself up from its serialized values instead of waiting for OnLoaded; re-assigning
		// EvoRank runs it through the setter's limit check.
		if (gameObject.scene.name != "App/Scenes/Card/EvolutionAnimationScene")
		{
			if (debugFlag)
			{
				EvoRank = evoRank;
				EvoRankMax = evoRankMax;

				Setup();
			}
		}

		Conductor.PlayBGM("bgm_evolution", 0);
	}

	internal override void OnLoaded(object data)
	{
		// The back key stays blocked for the whole cutscene; NextPageCallback clears it again
		// before leaving.
		SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = true;
		var param = (EvolutionAnimationData)data;

		Debug.Log ("Anim Evolution ----");
		Debug.Log ("before evo : " + param.OldCard.ToString());
		Debug.Log ("after evo : " + param.Card.ToString());

		base.OnLoaded(data);
		Initialize(param);
	}

	internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
	{
		var ResLoader = SingletonMonoBehaviour<GameResourceManager>.Instance;
		// The model bundle name uses a two-digit id, e.g. CharacterID 7 gives "battle/model_07".
		ResLoader.UnloadAssetBundle(string.Format("battle/model_{0:00}", CharacterID));
		ResLoader.UnloadAssetBundle("battle/model_common");
		ResLoader.UnloadAssetBundle("battle/character_common");
	}

	private void Initialize(EvolutionAnimationData data)
	{
		NextPageCallback += () =>
		{
			FullScreenTap.OFF();
			SingletonMonoBehaviour<Y3.Utils.BackKeyManager>.Instance.BlockBackKey = false;
			SceneTransfer.LoadSceneSingle("App/Scenes/Card/CardEvolutionScene", null, data, false, false);
		};

		FullScreenTap.ON(true);
		FullScreenTap.OnTapObservable().Subscribe(_ =>
		{
			// Reads the clip playing on layer 0; taps during any other clip are ignored, and AddTo
			// ends the subscription when this object is destroyed.
			var animname = GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;
			switch (animname)
			{
				case AnimName2:
					if (isAnimEnd) NextPage();
					break;
			}
		}).AddTo(gameObject);

		var afterCard = data.Card;
		var beforeCard = data.OldCard;

		cardMasterId = afterCard.master_id;
		CharacterID = afterCard.MasterData().character_id;
		AfterCardID = afterCard.MasterData().image_id;
		BeforeCardID = beforeCard.MasterData().image_id;
		
		// The limit is set first, since the EvoRank setter checks against it.
		EvoRankMax = beforeCard.MasterData().IndexEvolution();
		// evolution_level is one step above EvoRank, so level 3 becomes EvoRank 2.
		EvoRank = afterCard.MasterData().evolution_level - 1;

		Setup();
	}

	private void Setup()
	{
		//キャラクターモデルを読み込む
		CharacterModelLoad(CharaModelPos, 1f, CharacterID);

		if (!debugFlag)
		{
			beforeCardImage.sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(BeforeCardID);
			// If the image id is unchanged, both slots show the character image; a new image id
			// shows the new card's full-size image instead.
			if ( BeforeCardID == AfterCardID )
			{
				afterCardImage.sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(AfterCardID);
			}
			else
			{
				afterCardImage.sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(AfterCardID);
			}
		}
		else
		{
			beforeCardImage.sprite = SampleCardImageLoad(1);
			afterCardImage.sprite = SampleCardImageLoad(1);
		}

		// Parks the rank effect root far offscreen at (3000, 3000) until EvoRankEffectStart moves
		// it back to the origin.
		evoRankEffectRootPos.transform.localPosition = new Vector2(3000, 3000);
		EvoRankEffectSet();
		
		cardBgEffect.SetActive(false);
		cardKirakira.SetActive(false);
	}

	void Update()
	{
		// Rotates by parFlowerRollSpeed degrees around z once per frame, so the spin rate follows
		// the frame rate.
		parFlower.transform.Rotate(0, 0, parFlowerRollSpeed);
	}

	private void MotionBoolOn(string st)
	{
		characterModelAnicon.SetBool(st, true);
	}

	private void MotionBoolOff(string st)
	{
		characterModelAnicon.SetBool(st, false);
	}

	/// <summary>
	/// Each slot below EvoRankMax shows a frame and an effect whose animator is stopped, and each
	/// slot below EvoRank - 1 shows a filled mark. For example, max 4 and rank 3 gives four frames
	/// and marks in slots 0 and 1, leaving slot 2 for EvoRankEffectStart. The effect and image
	/// arrays must be at least as long as the frame array.
	/// </summary>
	private void EvoRankEffectSet()
	{
		for (int i = 0; i < evoRankMarkFrame.Length; i++)
		{
			var a = (i < EvoRankMax);
			evoRankMarkFrame[i].SetActive(a);
			evoRankMarkEffect[i].GetComponent<Animator>().enabled = false;
			evoRankMarkEffect[i].SetActive(a);

			a = (i < EvoRank - 1);
			evoRankMarkImage[i].SetActive(a);
		}
	}

	private void EvoRankEffectStart()
	{
		evoRankEffectRootPos.transform.localPosition = new Vector2(0, 0);

		// Starts the animator and shows the mark for slot EvoRank - 1, the slot EvoRankEffectSet
		// left empty; the bounds check skips this when the rank is past the last effect slot.
		if (EvoRank <= evoRankMarkEffect.Length)
		{
			evoRankMarkEffect[EvoRank - 1].GetComponent<Animator>().enabled = true;
			evoRankMarkImage[EvoRank - 1].SetActive(true);
		}
		SoundUtil.PlayEvolutionVoice(cardMasterId);
	}

	public void AnimatorTrigger(string triggerName)
	{
		var anim = GetComponent<Animator>();
		anim.SetTrigger(triggerName);
	}

	private void CharaMaterialSetter(float setnum)
	{
		// Sets _RimValue on the model's main material, so characterModel must already be loaded.
		var mch = characterModel.GetComponent<CharacterModelMaterialController>();
		var mch_mat = mch.MainMat;
		CharacterModelMaterialSetter(mch_mat, "_RimValue", setnum);
	}

	/// <summary>
	/// Lets the next tap during the second clip leave the scene.
	/// </summary>
	public void MotionEnd()
	{
		isAnimEnd = true;
	}
}
