/*
 * Displays one scenario banner with a button that StagePage instantiates per scenario. SetData
 * chooses the banner sprite from the scenario's category and sub category.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;
using DG.Tweening;
using Y3.Card;

namespace Y3.StoryAlbum {
    public class ScenarioView : MonoBehaviour
    {
        public Button button;
        public Image newImg;
        public Image mainImg;
        public Sprite[] spriteList;
        // Start is called before the first frame update
        void Start()
        {
            
        }

        /// <summary>
        /// Category 3 loads an event banner by subCategoryId. Other categories index spriteList
        /// with a clamp, so subCategoryId 7 with 4 sprites uses index 3.
        /// </summary>
        public void SetData(ScenarioData data){
            if(data.categoryId == 3){
                mainImg.sprite = biscuit.Utils.SingletonMonoBehaviour<GameResourceManager>.Instance.GetEventBannerImage(data.subCategoryId);
            }else{
                mainImg.sprite = spriteList[(int)Mathf.Min(data.subCategoryId, spriteList.Length - 1)];
            }
        }
    }
}
