/*
 * Builds and fills one stage tile on the story map. CreateItem instantiates the
 * StoryConstants.PrefabName prefab under a parent and runs SetupWithData, destroying the copy and
 * returning null if setup reports failure. A null chapter node is treated as a locked stage and
 * gets the requirement overlay; otherwise the new and completed badges are shown.
 */
using DG.Tweening;
using Y3.Data;
using Y3.Scene;
using Y3.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StageComponent : MonoBehaviour
{
	/// <summary>ドロップ画像。</summary>
	[SerializeField]
    private Image background = null;

	/// <summary>クリア画像。</summary>
	[SerializeField]
    private Image completeItem = null;

    /// <summary>開放条件画像。</summary>
    [SerializeField]
    private Image requirementItem = null;

    /// <summary>開放条件ラベル。</summary>
    [SerializeField]
    private Text[] requirementLabel = null;
	
	/// <summary>新規解放画像。</summary>
	[SerializeField]
    private Image newItem = null;

	/// <summary>Special段</summary>
	[SerializeField]
	private SpecialStaminaBar bar = null;

	[SerializeField]
	private GameObject leftTimeBase = null;

	[SerializeField]
	private Text leftTimeText = null;

    // 説明用の画像リプリントのため(追加)
    [SerializeField]
    public GameObject reprintBase = null;

	//データリファレンス。
	private long refData = default(long);

	// 開放条件のためのフェード効果
	private Tween[] reqLabelTween = new Tween[2];

	//IDを取得します。
	public long Id()
	{
		return refData;
	}

    /// <summary>
    /// True while the requirement overlay is active in the hierarchy, which SetupWithData arranges
    /// for stages with no node; a hidden parent also makes it false.
    /// </summary>
    public bool IsDisable() {
       return requirementItem.gameObject.activeInHierarchy;
    }

	//生成
	public static RectTransform CreateItem(RectTransform parent, ChapterNode data, MasterChapterData master, bool isEvent)
	{

		var prefab = ResourceController.ResourcesLoad<RectTransform>(StoryConstants.PrefabName);
		var newPrefab = GameObject.Instantiate(prefab, parent.transform, false) as RectTransform;

		if (!newPrefab.GetComponent<StageComponent>().SetupWithData(data, master, isEvent))
		{
			GameObject.Destroy(newPrefab.gameObject);
			newPrefab = null;
			Debug.LogError(data.Data.id + "のマスターデータが見つからない。");
		}

		// メモリリーク対策
		prefab = null;

		return newPrefab;
	}

	public bool SetupWithData(ChapterNode data, MasterChapterData master, bool isEvent)
	{
		StorySceneController rootController = SceneTransfer.GetSceneRootController<StorySceneController>(gameObject.scene);
		

		// A stage with no node takes its id from the master data.
		refData = (data == null)
			? master.id
			: data.Data.id;
		
		background.sprite = rootController.GetSprite(master.image_id, isEvent);

		completeItem.gameObject.SetActive(false);
		if (data != null)
		{
			ConvertUtil.SetActiveExt(newItem.gameObject, data.Data.new_released);
			ConvertUtil.SetActiveExt(completeItem.gameObject, data.Data.completed);
			requirementItem.gameObject.SetActive(false);
		}
		else {
			ConvertUtil.SetActiveExt(newItem, false);

            // A null finish_episode_id becomes 0 before the episode lookup.
            long finish_episode_id = (master.finish_episode_id == null) ? 0 : (long)master.finish_episode_id;
            if (data != null) {
                requirementItem.gameObject.SetActive(false);
            } else {
                requirementItem.gameObject.SetActive(true);
                AbstractMasterEpisodeData episodeData = MasterDataStore.GetEpisodeData(finish_episode_id, isEvent);
                // If no episode is found, the requirement labels keep whatever text they already
                // had.
                if (episodeData != null) {
                    MasterChapterData masterChapter = MasterDataStore.GetChapterData((long)episodeData.chapter_id, isEvent);
                    requirementLabel[0].text = masterChapter.name;
                    requirementLabel[1].text = TextData.Format(TextData.IDs.Stage_Requirement, episodeData.name);
                }
            }
		}

		if (bar != null) {
			bar.gameObject.SetActive(false);
		}
		// The stamina bar is shown only for masters with event_type 1 and stays hidden for every
		// other stage.
		if (bar != null && master.event_type == 1) {
			bar.gameObject.SetActive(true);
			bar.Setup(data != null ? data.Data : null);
		}
		

		ConvertUtil.SetActiveExt(leftTimeBase, data != null && data.Data.end_at != 0);
		// Relies on the SetActiveExt call above having set activeSelf, so the time text is only
		// built when the node has a nonzero end_at.
		if (leftTimeBase.activeSelf)
		{
			ConvertUtil.SetText(leftTimeText, "あと" + TimeUtil.ConvertFuzzyRemainingTime(data.Data.end_at, null, null, "F08300FF"), string.Empty);
		}

        reprintBase.SetActive(false);

        // Hides both requirement labels and kills any fade still running from an earlier call.
        ShowRequirementText(false);


        return true;
	}


    /// <summary>
    /// Expects exactly two labels, because each index is paired with a slot in the two-element
    /// reqLabelTween array and SetupWithData writes labels 0 and 1.
    /// </summary>
    public void ShowRequirementText(bool show) {
        int index = 0;

        foreach (Text labelItem in requirementLabel) {
            Text item = labelItem as Text;
            
            // Killing the old sequence first stops an earlier fade from deactivating a label that
            // is being shown again.
            if (reqLabelTween[index] != null) {
                reqLabelTween[index].Kill();
                reqLabelTween[index] = null;
            }
            item.gameObject.SetActive(show);
            if (show) {
                item.color = new Color(1f, 1f, 1f, 0f);
                void handle()
                {
                    item.gameObject.SetActive(false);
                };
                // Fades from transparent to opaque over 0.5 s, holds for 1 s, fades out over 1 s
                // and then deactivates the label, 2.5 s in all.
                reqLabelTween[index] = DOTween.Sequence()
                    .Append(item.DOColor(new Color(1f, 1f, 1f, 1f), 0.5f))
                    .AppendInterval(1f)
                    .Append(item.DOColor(new Color(1f, 1f, 1f, 0f), 1f))
                    .OnComplete(handle);
            }
            index++;
        }
    }

}
