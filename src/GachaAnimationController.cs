/*
 * Drives the gacha reveal cutscene by turning a GachaResultData into per-item lists and then
 * switching effects, models and animator parameters for one drawn item at a time. OnLoaded (or
 * Start in debug) runs SetData to fill a GachaAnimationParameter, whose parallel lists are indexed
 * by nowCount, the position of the item being shown. Initialize and EffectSetter then read those
 * lists to pick sprites, materials, particles and triggers. Screen taps, matched against the
 * current clip name, advance the animator. EndButtonSetter either moves nowCount to the next item
 * and restarts the animation, or leaves for the result scene after the last item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using biscuit.Utils;
using Y3;
using Y3.Gacha;
using Y3.Data;
using Y3.Scene;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;

/// <summary>
/// ガチャ演出管理スクリプト
/// 各種演出の流れをコントロールする
/// </summary>
public class GachaAnimationController : CutsceneControllrtBase
{
    private GachaAnimationParameter gap;            // 各種パラメーター格納クラス
    private Animator gachaAnicon;                   // ガチャ演出全般のアニメーター
    private Animator gyukiAnicon;                   // 牛鬼のアニメーター

    private List<ParticleSystemRenderer> resultFlowerBurstParPsr;       // モデル登場演出のパーティクル
    private ParticleSystemRenderer flowerPar_bg;
    /// <summary>
    /// These must match the animation clip names exactly; the tap handler compares them with the
    /// clip now playing on layer 0.
    /// </summary>
    private const string AnimName1_1 = "GachaAnimation_1-1_ani";
    private const string AnimName1_2 = "GachaAnimation_1-2_ani";
    private const string AnimName2_1 = "GachaAnimation_2-1_ani";
    private const string AnimName3_1_1 = "GachaAnimation_3-1_1_ani";
    private const string AnimName3_1_2 = "GachaAnimation_3-1_2_ani";
    private const string AnimName3_1_3 = "GachaAnimation_3-1_3_ani";
    private const string AnimName3_1_4 = "GachaAnimation_3-1_4_ani";
    // エディター上から割り当て変数
    #region SERIALIZE_FIELD
    [Header("最終的な神樹")]
    [SerializeField] SpriteRenderer resultGodTreeObject;

    [Header("花びらオブジェクト")]
    [SerializeField] GameObject flowerPiece;
    /// <summary>
    /// One entry is needed per drawn item, since FlowerPieceColorSetter indexes this array by item
    /// position.
    /// </summary>
    [Header("花びらオブジェクト×10")]
    [SerializeField] GameObject[] flowerPieceSet;

    /// <summary>
    /// Every particle in this list gets the same flower material in FlowerParticleMaterialChanger.
    /// </summary>
    [Header("モデル表示時の花びらパーティクル")]
    [SerializeField] List<GameObject> resultFlowerBurstParticles;

    [Header("モデル表示時の昇格パーティクルオブジェクト")]
    [SerializeField] GameObject rareUpPar;
    [Header("モデル表示時の昇格パーティクル")]
    [SerializeField] ParticleSystem rareUpParticle;

    /// <summary>
    /// Four entries are expected; CharaBirthParSetter turns on one of indexes 0 to 3 by rarity.
    /// </summary>
    [Header("モデル表示時のパーティクルエフェクト")]
    [SerializeField] GameObject[] charaBirthPar;

    [Header("カードオブジェクト")]
    [SerializeField] GameObject cardImage;
    [Header("精霊オブジェクト")]
    [SerializeField] GameObject elementImage;

    [Header("キャラモデルのルート")]
    [SerializeField] GameObject charaModelRoot;
    [Header("精霊演出エフェクトのルート")]
    [SerializeField] GameObject elementModelRoot;

    [Header("NEW表記オブジェクト")]
    [SerializeField] GameObject newObject;

    [Header("キャラモデルを隠すキラキラ")]
    [SerializeField] GameObject kirakiraEffect;
    /// <summary>
    /// Index 0 is enabled for cards and index 1 for any other item type in GetItemTypeSetter.
    /// </summary>
    [Header("リザルトのSSRエフェクト")]
    [SerializeField] GameObject[] resultSSREffect;
    /// <summary>
    /// Indexes 0 and 1 match back_effect values 2 and 3, because GodTreeFirstRareEffectSetter
    /// subtracts 2.
    /// </summary>
    [Header("最初の神樹のエフェクト")]
    [SerializeField] GameObject[] godTreeRareEffect;


    [Header("ゆうな、とうごうアニメーター")]
    [SerializeField] Animator YunaAndTogoObjectAnimator;
    [Header("結城モデル")]
    [SerializeField] GameObject yuna;
    [Header("東郷モデル")]
    [SerializeField] GameObject togo;

    [Header("牛鬼モデル")]
    [SerializeField] GameObject gyuki;
    [Header("ジャーキーモデル")]
    [SerializeField] GameObject jerky;
    [Header("牛鬼が降らすパーティクルオブジェクト")]
    [SerializeField] GameObject rareChangerRain;

    [Header("キャラの名前スプライト")]
    [SerializeField] GameObject charaName;

    /// <summary>
    /// Indexed by rarity minus one, so it needs one material for each rarity value that a card can
    /// have.
    /// </summary>
    [Header("モデルの体マテリアル")]
    [SerializeField] Material[] charaBodyMaterial;
    [Header("モデルの顔マテリアル")]
    [SerializeField] Material charaFaceMaterial;
    #endregion
    int nowCount = 0;                   // 何回目のガチャをひいているかを格納

    int godtreeeffect;
    int charaentry;
    int godtreecolor;
    List<int> godtreecolorchange;
    List<int> gyukieffect;

    List<int> getitemtype;
    List<int> getrarerity;
    List<int> newflag;
    List<int> getitemid;
    List<int> characterid;
    List<AnimationItemData> gachaData = new List<AnimationItemData>();

    GachaResultData resultData;                         // ガチャ結果情報記憶用

    /// <summary>
    /// Number of drawn items; EndButtonSetter compares it with nowCount to decide whether the last
    /// item has been shown.
    /// </summary>
    int lotCount;

    /// <summary>
    /// Position in gap.CharacterID, which only gets entries for cards, so it moves separately from
    /// nowCount. With items [accessory, card], the card at nowCount 1 reads CharacterID[0].
    /// </summary>
    int characterIndex = 0;
    /// <summary>
    /// Tree sprite number taken from color_after, applied later by GodTreeSpriteChanger.
    /// </summary>
    int colorAfterIndex;
    /// <summary>
    /// Handle returned by SoundUtil.PlayGetVoice; -1 means no voice has been started since the last
    /// stop.
    /// </summary>
    int voiceIndex = -1;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // Created here so that SetData, called later from OnLoaded or Start, has lists to fill.
        gap = new GachaAnimationParameter();
        gachaAnicon = GetComponent<Animator>();
        gyukiAnicon = gyuki.GetComponent<Animator>();
        // These common bundles are released again in OnUnload.
        GameResourceManager.Instance.LoadAssetBundle("battle/character_common");
        GameResourceManager.Instance.LoadAssetBundle("battle/model_common");
    }

    /// <summary>
    /// The scene-name check tells a direct start apart from arrival by transition. A direct start
    /// either builds dummy data when debugFlag is set or loads the start scene instead.
    /// </summary>
    void Start()
    {
        // 遷移先シーン以外からの直接開始の場合
        if (this.gameObject.scene.name != "App/Scenes/Gacha/GachaAnimation")
        {
            if (debugFlag)
            {
                SetFullScreenTap();
                SetDebugData();
                Initialize();
            }
            else
            {
                SceneTransfer.LoadSceneAdditive("App/Scenes/StartScene");
            }
        }
    }

    internal override void OnLoaded(object data = null)
    {
        // Back key stays blocked for the whole cutscene and is only released in EndButtonSetter on
        // the last item.
        BackKeyManager.Instance.BlockBackKey = true;

        base.OnLoaded(data);

        resultData = (GachaResultData)data;

        // Without result data there is nothing to play, so no callback, tap handler or setup is
        // registered.
        if (resultData == null)
        {
            return;
        }

        // With forceSkipFlag set, the result scene is loaded at once with the same data and the
        // cutscene never starts.
        if (forceSkipFlag)
        {
            SceneTransfer.LoadSceneSingle("App/Scenes/Gacha/GachaResult", null, resultData);
            return;
        }


        // SetData must run before Initialize, because EffectSetter indexes the lists that SetData
        // fills.
        SetCallBack();
        SetFullScreenTap();
        SetData(resultData);
        Initialize();
    }

    /// <summary>
    /// Releases one model bundle per drawn card, with the id padded to two digits (character 5
    /// gives "battle/model_05"), and then the two common bundles loaded in Awake.
    /// </summary>
    internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
    {
        for (int i = 0; i < gap.CharacterID.Count; i++)
        {
            GameResourceManager.Instance.UnloadAssetBundle(string.Format("battle/model_{0:00}", gap.CharacterID[i]));
        }

        GameResourceManager.Instance.UnloadAssetBundle("battle/model_common");
        GameResourceManager.Instance.UnloadAssetBundle("battle/character_common");
    }

    /// <summary>
    /// コールバック登録をする
    /// </summary>
    void SetCallBack()
    {
        // Only OnLoaded registers this callback; the debug path in Start skips it.
        NextPageCallback += () => {
            // 飛ばされる先で実行するのはおかしいのでここで呼びます
            FullScreenTap.OFF();

            SceneTransfer.LoadSceneSingle("App/Scenes/Gacha/GachaResult", null, resultData);

        };
    }

    /// <summary>
    /// タップによる画面遷移
    /// </summary>
    void SetFullScreenTap()
    {
        // The subscription is bound to this GameObject by AddTo, so it ends when the object is
        // destroyed. Each tap reads the clip now playing on layer 0 and chooses the step for that
        // phase.
        FullScreenTap.ON(true);
        FullScreenTap.OnTapObservable()
            .Subscribe(_ =>
            {
                var str = gachaAnicon.GetCurrentAnimatorClipInfo(0)[0].clip.name;

                switch (str)
                {
                    case AnimName1_1:
                        NextAnimationAheader("next");
                        break;
                    // Taps during this phase are ignored.
                    case AnimName1_2:
                        break;
                    // Skips the rest of phase 2 and fires the result trigger for the current
                    // item's rarity.
                    case AnimName2_1:
                        NextAnimationAheader("skip_2");
                        ResultAnimationTrigger();
                        break;
                    // Any of the four phase 3 clips means the current item's result is on screen,
                    // so a tap moves on to the next item or ends the cutscene.
                    case AnimName3_1_1:
                    case AnimName3_1_2:
                    case AnimName3_1_3:
                    case AnimName3_1_4:
                        EndButtonSetter();
                        break;
                    default:
                        break;
                }
            })
            .AddTo(this.gameObject);
    }

    /// <summary>
    /// デバッグ用のデータを生成する
    /// </summary>
    void SetDebugData()
    {
        // Builds a result with five copies of one item so the cutscene can be run without a real
        // draw; it is used only from Start when debugFlag is set.
        resultData = new GachaResultData();
        resultData.animation = new AnimationEffectData();
        resultData.items = new List<AnimationItemData>();

        // back_effect 1 shows no first tree effect, and chara_appear 3 brings in both Yuna and
        // Togo.
        resultData.animation.back_effect = 1;
        resultData.animation.chara_appear = 3;
        resultData.animation.color_before = 1;

        var item = new AnimationItemData();
        item.SetParams(
            200500L,
            2,
            false,
            4);

        resultData.items.Add(item);
        resultData.items.Add(item);
        resultData.items.Add(item);
        resultData.items.Add(item);
        resultData.items.Add(item);

        SetData(resultData);
    }

    /// <summary>
    /// Fallback used by SetData when the master card lookup returns null, so the cutscene can still
    /// build its lists.
    /// </summary>
    MasterCardData GetDummyMasterCardData()
    {
        var data = new MasterCardData();

        data.character_id = 14;
        data.rarity = 300;

        return data;
    }

    /// <summary>
    /// Fallback used by SetData when the master accessory lookup returns null.
    /// </summary>
    MasterAccessoryData GetDummyMasterAccessoryData()
    {
        var data = new MasterAccessoryData();

        data.rarity = AccessoryRarity.N;

        return data;
    }

    /// <summary>
    /// ガチャデータをセットする
    /// </summary>
    void SetData(GachaResultData data)
    {
        // Tree effect and tree color pass through clamping setters in GachaAnimationParameter;
        // color_after is kept as it is.
        var aniData = data.animation;

        gap.EffectGodTreeEffect = aniData.back_effect;
        gap.EffectCharacterEntryEffect = aniData.chara_appear;
        gap.EffectGodTreeColorEffect = aniData.color_before;
        colorAfterIndex = aniData.color_after;

        gachaData = data.items;

        lotCount = data.items.Count;

        // Every item adds one entry to the type, new flag and gyuki lists. Cards (category 1) and
        // accessories (category 2) also add image id, rarity and color entries through
        // CommonProcess, and only cards add a character id.
        data.items.ForEach(item =>
        {
            gap.GetItemType.Add(item.item_category_id);

            // The new flag is stored as 2 for new and 1 otherwise, and NewObjectSetter tests for 2
            // or more.
            var newflag = item.is_new ? 2 : 1;

            gap.NewFlag.Add(newflag);

            var eeg = item.accessory_animation_id;

            gap.EffectGyukiEffect.Add(eeg);

            if (item.item_category_id == 1)
            {
                var card = MasterDataStore.GetCardData(item.master_id) ?? GetDummyMasterCardData();

                gap.CharacterID.Add(card.character_id);

                // The +1 stores rarity one above IndexRarity's value, and the rest of the class
                // treats 1 as the lowest rarity.
                CommonProcess(
                    card.image_id,
                    card.IndexRarity() + 1,
                    item.accessory_animation_id);
            }
            else if (item.item_category_id == 2)
            {
                var accessory = MasterDataStore.GetAccessoryData(item.master_id) ?? GetDummyMasterAccessoryData();
                CommonProcess(
                    accessory.unique_id,
                    accessory.IndexRarity() + 1,
                    item.accessory_animation_id);
            }

        });
    }

    /// <summary>
    /// 共通処理集
    /// </summary>
    /// <param name="image_id"></param>
    /// <param name="rarityIndex"></param>
    /// <param name="accessory_animation_id"></param>
    void CommonProcess(long image_id, int rarityIndex, int accessory_animation_id)
    {
        // Adds the image id, the rarity and the tree color value for one item. For
        // accessory_animation_id 2 or 4, the promoted cases, the color is one below the final
        // rarity, so the reveal first shows the color before promotion. Rarity 4 with animation 2
        // stores color 3.
        gap.GetItemID.Add(image_id);
        gap.GetRarerity.Add(rarityIndex);

        var effect = rarityIndex;

        if (accessory_animation_id == 2
            || accessory_animation_id == 4)
        {
            effect = rarityIndex - 1;
        }

        gap.EffectGodTreeColorChangeEffect.Add(effect);
    }

    /// <summary>
    /// ガチャ演出の初期化
    /// </summary>
    void Initialize()
    {
        // Order matters: objects are reset first, then the effects are set for the first item, and
        // the BGM starts last.
        ObjectInitializer();
        RarerityEffectSetter();
        Conductor.PlayBGM("bgm_gacha_a", 0);
    }

    /// <summary>
    /// ガチャ演出全般の初期化
    /// </summary>
    void ObjectInitializer()
    {
        foreach (var item in godTreeRareEffect)
        {
            item.SetActive(false);
        }
        foreach (var item in resultSSREffect)
        {
            item.SetActive(false);
        }

        // 結城、東郷の各パラメーター初期化
        yuna.GetComponent<GachaCharacterModelMaterialController>().Setup();
        togo.GetComponent<GachaCharacterModelMaterialController>().Setup();

        gyuki.SetActive(false);
        newObject.SetActive(false);
        yuna.SetActive(false);
        togo.SetActive(false);
        rareUpPar.SetActive(false);
    }

    /// <summary>
    /// 各種ガチャ演出を設定する
    /// </summary>
    void RarerityEffectSetter()
    {
        // Values 2 and 3 match the Yuna-only and Yuna-and-Togo branches in YunaAndTogoStarter;
        // value 1 leaves the character entry off.
        if (gap.EffectCharacterEntryEffect >= 2)
        {
            gachaAnicon.SetBool("charaEntry", true);
        }

        GodTreeFirstRareEffectSetter(gap.EffectGodTreeEffect);
        GodTreeSpriteSetter(gap.EffectGodTreeColorEffect);
        EffectSetter();
    }


    /// <summary>
    /// ガチャ演出を必要に応じて設定する
    /// </summary>
    void EffectSetter()
    {
        // Sets up everything for the item at nowCount. Particle colors start from the stored color
        // value, which may still be the color before promotion.
        FlowerPieceColorSetter(gap.EffectGodTreeColorChangeEffect);
        FlowerParticleMaterialChanger(gap.EffectGodTreeColorChangeEffect[nowCount]);
        GetItemTypeSetter();
        CharaBirthParSetter();
        NewObjectSetter();
        GetItemImageSetter();

        rareChangerRain.SetActive(false);
        GyukiSetter();
        // Passes the total number of rarity entries, which decides the single or multi-draw
        // animation.
        GachaCountSetter(gap.GetRarerity.Count);
        // The mouth starts closed; GyukiMouthOpener opens it later.
        GyukiMouthUVSetter(0);
        rareUpPar.SetActive(false);
    }

    /// <summary>
    /// 獲得アイテムの画像を設定する
    /// </summary>
    void GetItemImageSetter()
    {
        // Cards with rarity up to 3 use the character image and cards with rarity 4 or more use
        // the full-size image.
        if (gap.GetItemType[nowCount] == 1)
        {
            if (gap.GetRarerity[nowCount] <= 3)
            {
                cardImage.GetComponent<Image>().sprite = GameResourceManager.Instance.GetCardCharacterImage(gap.GetItemID[nowCount]);
            }
            else if (gap.GetRarerity[nowCount] >= 4)
            {
                cardImage.GetComponent<Image>().sprite = GameResourceManager.Instance.GetCardFullSizeImage(gap.GetItemID[nowCount]);
            }
        }
        else if (gap.GetItemType[nowCount] == 2)
        {
            // For an accessory, the container's own Image is hidden and the previous accessory
            // children are destroyed. Unity's Destroy takes effect at the end of the frame.
            elementImage.GetComponent<Image>().enabled = false;

            foreach (Transform n in elementImage.transform)
            {
                Destroy(n.gameObject);
            }

            var accessory = GameResourceManager.Instance.GetAccessoryImage(gap.GetItemID[nowCount]);

            accessory.transform.SetParent(elementImage.transform);
            accessory.transform.localPosition = Vector3.zero;

            // Scales the new accessory so its width fills the container. A 200-wide container and
            // a 100-wide accessory give scale 2 on x and y.
            var ratio = elementImage.GetComponent<RectTransform>().sizeDelta.x
                    / accessory.GetComponent<RectTransform>().sizeDelta.x;
            accessory.transform.localScale = new Vector3(ratio, ratio, 1f);
        }
    }

    /// <summary>
    /// ガチャの回数用各アニメーション適応にセット
    /// </summary>
    /// <param name="gachacount">ガチャ回数</param>
    void GachaCountSetter(int gachacount)
    {
        // One item fires gachaCount_1 and any higher count fires gachaCount_10. A count of zero
        // fires nothing.
        if (gachacount == 1)
        {
            gachaAnicon.SetTrigger("gachaCount_" + gachacount);
        }
        else if (gachacount >= 2)
        {
            gachaAnicon.SetTrigger("gachaCount_" + 10);
        }
    }

    /// <summary>
    /// キャラクター獲得時の爆発パーティクルのセットをする
    /// </summary>
    void CharaBirthParSetter()
    {
        // All bursts are turned off first, so exactly one is on after the rarity check.
        foreach (var item in charaBirthPar)
        {
            item.SetActive(false);
        }

        if (gap.GetRarerity[nowCount] <= 1)
        {
            charaBirthPar[0].SetActive(true);
        }
        else if (gap.GetRarerity[nowCount] == 2)
        {
            charaBirthPar[1].SetActive(true);
        }
        else if (gap.GetRarerity[nowCount] == 3)
        {
            charaBirthPar[2].SetActive(true);
        }
        else if (gap.GetRarerity[nowCount] >= 4)
        {
            charaBirthPar[3].SetActive(true);
        }
    }

    /// <summary>
    /// キャラクターの名前のスプライトをセットする
    /// </summary>
    /// <param name="charaid">キャラクターID取得用のID</param>
    void CharacterNameSpriteSetter(long charaid)
    {
        // The character id is padded to two digits, so id 7 loads Tex_gachaMaterial_charaName_07
        // from Resources.
        var materialUrl = string.Format("Effects/Textures/Gacha_charaName/Tex_gachaMaterial_charaName_{0:00}", charaid);
        charaName.GetComponent<Image>().sprite = Resources.Load<Sprite>(materialUrl);
    }
    /// <summary>
    /// NEWオブジェクトのセットをする
    /// </summary>
    void NewObjectSetter()
    {
        if (gap.NewFlag[nowCount] >= 2)
        {
            newObject.SetActive(true);
        }
        else
        {
            newObject.SetActive(false);
        }
    }
    /// <summary>
    /// 神樹のスプライトをセットする
    /// </summary>
    void GodTreeSpriteSetter(int treespritenum)
    {
        // Loads Tex_godTree_ followed by the number, which SetData clamps to 1..4 for the first
        // sprite.
        resultGodTreeObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Effects/Textures/Tex_godTree_" + treespritenum);
    }
    /// <summary>
    /// 神樹のスプライトを変更する
    /// </summary>
    void GodTreeSpriteChanger()
    {
        // Switches the BGM and shows the tree sprite chosen by color_after.
        Conductor.PlayBGM("bgm_gacha_b", 0);

        GodTreeSpriteSetter(colorAfterIndex);
    }
    /// <summary>
    /// 神樹の最初のレアリティのエフェクトをセットする
    /// </summary>
    /// <param name="effrank"></param>
    void GodTreeFirstRareEffectSetter(int effrank)
    {
        // A value of 1 means no first effect. The setter clamps the value to 1..3, so the index
        // used below is 0 or 1; back_effect 3 turns on godTreeRareEffect[1].
        if (effrank == 1)
        {
            return;
        }
        var nextRarity = effrank - 2;

        if (godTreeRareEffect == null || godTreeRareEffect.Length <= 0)
        {
            return;
        }
        godTreeRareEffect[nextRarity].SetActive(true);
    }

    /// <summary>
    /// 牛鬼とジャーキーの出現判定をする
    /// </summary>
    void GyukiSetter()
    {
        // Gyuki effect values are 0 for no Gyuki, 1 or 2 for Gyuki alone, and 3 or 4 for Gyuki
        // with Jerky. Values above 4 change nothing and leave the previous state in place.
        if (gap.EffectGyukiEffect[nowCount] == 0)
        {
            gyuki.SetActive(false);
            jerky.SetActive(false);
            gachaAnicon.SetBool("gyuki", false);
            rareChangerRain.SetActive(false);
        }
        else if (gap.EffectGyukiEffect[nowCount] <= 2)
        {
            gyuki.SetActive(true);
            jerky.SetActive(false);
            gachaAnicon.SetBool("gyuki", true);
            rareChangerRain.SetActive(true);
        }
        else if (gap.EffectGyukiEffect[nowCount] <= 4)
        {
            gyuki.SetActive(true);
            jerky.SetActive(true);
            gachaAnicon.SetBool("gyuki", true);
            rareChangerRain.SetActive(true);
        }
    }

    /// <summary>
    /// 牛鬼のアニメーションをTrueにセットする
    /// </summary>
    void GyukiAnimatorBoolTrueSetter(string aniconparam)
    {
        gyukiAnicon.SetBool(aniconparam, true);
    }
    /// <summary>
    /// 牛鬼のアニメーションをFalseにセットする
    /// </summary>
    void GyukiAnimatorBoolFalseSetter(string aniconparam)
    {
        gyukiAnicon.SetBool(aniconparam, false);
    }

    /// <summary>
    /// GyukiMouthUVSetter
    /// </summary>
    /// <param name="setnum">閉じてる時0開いてる時1</param>
    void GyukiMouthUVSetter(int setnum)
    {
        // 0 shows the closed mouth and 1 the open one, as passed to GyukiController.
        gyuki.GetComponent<GyukiController>().GyukiMouthSet(setnum);
    }
    /// <summary>
    /// 牛鬼の口を開かせる
    /// </summary>
    void GyukiMouthOpener()
    {
        // Opens the mouth only for gyuki values up to 2, the cases without Jerky.
        if (gap.EffectGyukiEffect[nowCount] <= 2)
        {
            GyukiMouthUVSetter(1);
        }
    }
    /// <summary>
    /// 昇格エフェクトのセットをする
    /// </summary>
    void RareupEffectSetter()
    {
        // Values 2 and 4 are the promoted cases. The particle material follows the final rarity,
        // so rarity 4 loads Mat_parSet_3_cp_4.
        if (gap.EffectGyukiEffect[nowCount] == 2 || gap.EffectGyukiEffect[nowCount] == 4)
        {
            rareUpParticle.GetComponent<ParticleSystemRenderer>().material = Resources.Load<Material>("Effects/Materials/Mat_parSet_3_cp_" + gap.GetRarerity[nowCount]);
            rareUpPar.SetActive(true);
        }
    }

    /// <summary>
    /// 花びらオブジェクトに花びらカラーをセットする
    /// </summary>
    /// <param name="flowerpiecematerialnum">セットする色の数値(一度Listにしてからやってます)</param>
    void FlowerPieceColorSetter(List<int> flowerpiecematerialnum)
    {
        // flowerpiecematerialnumをGetItemRarerityの値をくっつける
        for (int i = 0; i < gap.GetRarerity.Count; i++)
        {
            flowerpiecematerialnum.Add(gap.GetRarerity[i]);
            // 花びらが4より大きくならないように抑制
            if (flowerpiecematerialnum[i] > 4)
            {
                flowerpiecematerialnum[i] = 4;
            }
        }

        // セットされた色のマテリアルをそれぞれの花びらオブジェクトに持たせる
        for (int i = 0; i < gap.GetRarerity.Count; i++)
        {
            // Each flower piece gets the material for its own item position, so flowerPieceSet
            // needs at least as many entries as there are rarities.
            flowerPieceSet[i].GetComponent<MeshRenderer>().material = Resources.Load<Material>("Effects/Materials/Mat_flowerPiece_" + flowerpiecematerialnum[i]);
        }
    }
    /// <summary>
    /// 花びらのカラーを変更するようにセットする
    /// </summary>
    void FlowerPieceColorChanger()
    {
        // Shows the color before promotion. A rarity 4 item with gyuki value 2 or 4 uses
        // Mat_flowerPiece_3.
        var flowerCnum = gap.GetRarerity[nowCount];

        if (gap.EffectGyukiEffect[nowCount] == 2 || gap.EffectGyukiEffect[nowCount] == 4)
        {
            flowerCnum--;
        }

        flowerPiece.GetComponent<MeshRenderer>().material = Resources.Load<Material>("Effects/Materials/Mat_flowerPiece_" + flowerCnum);
        FlowerParticleColorChanger();
    }
    /// <summary>
    /// 花びらパーティクルの色を変更する
    /// </summary>
    /// <param name="matNum">マテリアルの数値</param>
    void FlowerParticleMaterialChanger(int matNum)
    {
        // Applies one flower material number to every burst particle.
        for (int i = 0; i < resultFlowerBurstParticles.Count; i++)
        {
            resultFlowerBurstParticles[i].GetComponent<ParticleSystemRenderer>().material = Resources.Load<Material>("Effects/Materials/Mat_flowerPiece_" + matNum);
        }
    }
    /// <summary>
    /// 花びらのパーティクルをより適正な色になるように変更する
    /// </summary>
    void FlowerParticleColorChanger()
    {
        // For promoted items the stored color is one below the final rarity (see CommonProcess),
        // so +1 restores it. Rarity 4 stored as 3 gives material 4; for other items the stored
        // value is used as it is.
        if (gap.EffectGyukiEffect[nowCount] == 2 || gap.EffectGyukiEffect[nowCount] == 4)
        {
            FlowerParticleMaterialChanger(gap.EffectGodTreeColorChangeEffect[nowCount] + 1);
            return;
        }

        FlowerParticleMaterialChanger(gap.EffectGodTreeColorChangeEffect[nowCount]);
    }
    /// <summary>
    /// 結城、東郷の出現を調整する
    /// </summary>
    void YunaAndTogoStarter()
    {
        // Value 1 shows neither character. Values outside 1..3 also fall through with no change.
        if (gap.EffectCharacterEntryEffect == 1)
        {
            return;
        }
        else if (gap.EffectCharacterEntryEffect == 2)
        {
            YunaAndTogoObjectAnimator.SetTrigger("yunaOnly");
            yuna.SetActive(true);
            togo.SetActive(false);
            return;
        }
        else if (gap.EffectCharacterEntryEffect == 3)
        {
            YunaAndTogoObjectAnimator.SetTrigger("yunaAndTogo");
            yuna.SetActive(true);
            togo.SetActive(true);
            return;
        }
    }
    /// <summary>
    /// 獲得アイテムに関しての結果表示の
    /// </summary>
    public void GetItemTypeSetter()
    {
        // 獲得アイテムがカードだった場合
        if (gap.GetItemType[nowCount] == 1)
        {
            // 対応したキャラモデルを生成
            CharacterModelLoad(charaModelRoot.transform, 10f, gap.CharacterID[characterIndex]);

            // 生成したキャラモデルのマテリアル制御
            CharacterModelMaterialController mmc = characterModel.GetComponent<CharacterModelMaterialController>();
            mmc.eyeSmr.material = charaFaceMaterial;
            mmc.mouthSmr.material = charaFaceMaterial;
            // Rarity must be 1 or more here, since it is used as rarity minus one into
            // charaBodyMaterial.
            mmc.mainSmr.material = charaBodyMaterial[gap.GetRarerity[nowCount] - 1];

            charaName.SetActive(true);
            CharacterNameSpriteSetter(gap.CharacterID[characterIndex]);

            cardImage.SetActive(true);
            charaModelRoot.SetActive(true);
            elementModelRoot.SetActive(false);

            kirakiraEffect.SetActive(true);
            resultSSREffect[0].SetActive(true);

            elementImage.SetActive(false);
            // Advanced only for cards, so it stays in step with CharacterID, which also skips
            // non-card items.
            characterIndex++;
        }
        // 獲得アイテムが精霊だった場合
        else if (gap.GetItemType[nowCount] >= 2)
        {
            cardImage.SetActive(false);
            charaName.SetActive(false);
            charaModelRoot.SetActive(false);
            elementModelRoot.SetActive(true);

            kirakiraEffect.SetActive(false);
            resultSSREffect[1].SetActive(true);

            elementImage.SetActive(true);
        }
    }

    /// <summary>
    /// 結城とうごうのアニメーター制御をする
    /// </summary>
    /// <param name="aniconParam"></param>
    void YunaAndTogoAnimSetter(string aniconParam)
    {
        YunaAndTogoObjectAnimator.SetTrigger(aniconParam);
    }
    /// <summary>
    /// エンドボタンの制御をする
    /// </summary>
    public void EndButtonSetter()
    {
        // nowCount is zero-based, so with 5 items the cutscene ends when the tap comes while
        // nowCount is 4.
        if (nowCount + 1 >= lotCount)
        {
            Debug.Log("遷移します");
            BackKeyManager.Instance.BlockBackKey = false;
            //画面遷移
            NextPage(); 
        }
        else
        {
            // Otherwise the animator restarts and the current model is destroyed before the count
            // moves to the next item.
            gachaAnicon.SetTrigger("restart");
            Destroy(characterModel);
            CountUp();
        }
    }
    /// <summary>
    /// 次の獲得アイテム用のカウントを進行する
    /// </summary>
    public void CountUp()
    {
        // nowCount is only raised while it is below the number of rarity entries. The log shows it
        // as a one-based position.
        if (nowCount < gap.GetRarerity.Count)
        {
            nowCount++;
        }
        Debug.Log("いま" + (nowCount + 1) + "枚目");
    }

    public void PlayVoice()
    {
        // A voice plays only for new cards. Its handle is kept so StopVoice can stop that voice.
        var data = gachaData[nowCount];

        if(data.is_new 
            && data.item_category_id == 1)
        {
            this.voiceIndex = SoundUtil.PlayGetVoice(data.master_id);
        }
    }

    public void StopVoice()
    {
        // Resets the handle to -1 once the voice is stopped.
        SoundUtil.StopVOICE(this.voiceIndex);
        this.voiceIndex = -1;
    }

    /// <summary>
    /// 抑制を書けたNumを返す
    /// </summary>
    /// <returns></returns>
    int NumLimitSetter(int setnum, int limitnum)
    {
        // Caps the value from above only; (7, 4) returns 4 and negative values pass through
        // unchanged.
        if (setnum > limitnum)
        {
            setnum = limitnum;
        }
        return setnum;
    }

    /// <summary>
    /// UI遷移用のアニメーションキーを送る
    /// </summary>
    /// <param name="st"></param>
    public void NextAnimationAheader(string st)
    {
        // Fetches the same Animator that Awake caches in gachaAnicon.
        GetComponent<Animator>().SetTrigger(st);
    }

    /// <summary>
    /// リザルト演出のトリガー処理
    /// </summary>
    void ResultAnimationTrigger()
    {
        // Rarities 1 to 4 map to result_1 to result_4. Any other value fires no trigger.
        var num = gap.GetRarerity[nowCount];

        if (num == 1)
        {
            NextAnimationAheader("result_1");
        }
        else if (num == 2)
        {
            NextAnimationAheader("result_2");
        }
        else if (num == 3)
        {
            NextAnimationAheader("result_3");
        }
        else if (num == 4)
        {
            NextAnimationAheader("result_4");
        }
    }
}

/// <summary>
/// Holds the per-item lists that SetData fills in draw order, plus clamped cutscene-wide effect
/// numbers. Apart from CharacterID, which has one entry per card, the lists are read at the same
/// nowCount index.
/// </summary>
public class GachaAnimationParameter
{
    public List<int> GetRarerity = new List<int>();
    public List<int> EffectGodTreeColorChangeEffect = new List<int>();
    public List<int> EffectGyukiEffect = new List<int>();

    public List<int> GetItemType = new List<int>();
    public List<int> NewFlag = new List<int>();
    public List<long> GetItemID = new List<long>();
    public List<long> CharacterID = new List<long>();

    int getRarerity;
    int effectGodTreeEffect;
    int effectGodTreeColorEffect;
    int getCount;

    /// <summary>
    /// Stored clamped to 1..3, so 0 becomes 1 and 5 becomes 3.
    /// </summary>
    public int EffectGodTreeEffect
    {
        get { return effectGodTreeEffect; }
        set
        {
            effectGodTreeEffect = NumLimitter(value, 3);
        }
    }

    /// <summary>
    /// Stored without clamping, unlike the two other effect values.
    /// </summary>
    public int EffectCharacterEntryEffect { get; set; }

    /// <summary>
    /// Stored clamped to 1..4, which keeps the first tree sprite number inside 1..4.
    /// </summary>
    public int EffectGodTreeColorEffect
    {
        get { return effectGodTreeColorEffect; }
        set
        {
            effectGodTreeColorEffect = NumLimitter(value, 4);
        }
    }

    /// <summary>
    /// Raises values of 0 or below to 1 and caps values above maxValue. With maxValue 4, -2 gives 1
    /// and 9 gives 4.
    /// </summary>
    int NumLimitter(int valueVal, int maxValue)
    {
        if (valueVal <= 0)
        {
            valueVal = 1;
        }
        if (valueVal > maxValue)
        {
            valueVal = maxValue;
        }
        return valueVal;
    }
}
