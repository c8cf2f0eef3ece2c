/*
 * Shows one reward box in the battle result and the item inside it. Setup picks which closed box
 * to show, sets the quantity text and rarity stars and builds the item thumbnail under
 * itemThumnailRoot, keeping the text and thumbnail hidden. Play runs the opening effect and half a
 * second later swaps the box for the item, while Skip makes that swap at once. Setup's return
 * value reports whether the thumbnail could be built.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using Y3.Data;
using Y3.Utils;
using UnityEngine;

namespace Battle
{
    /* ミッション報酬表示 */
    namespace BattleResult.UI
    {
        public class BattleResultTreasureItemInfo : MonoBehaviour
        {
            public GameObject goldBox;
            public GameObject silverBox;
            public GameObject blackBox;

            public GameObject dropOpenAnime;
            public GameObject clearFrame;

            public UnityEngine.UI.Text stackText;
            public RectTransform itemThumnailRoot;
            public List<GameObject> stars;

            /// <summary>
            /// TotalWaitTime returns their sum, 2.5 seconds, but from literals, so it does not
            /// follow changes to these constants.
            /// </summary>
            const float WAIT_TIME_MVP = 0.5f;
            const float WAIT_TIME_CHARA = 1.0f;
            const float WAIT_TIME_FRIEND = 1.0f;

            /// <summary>
            /// Card and accessory thumbnails are lowered by 17.5 inside the root; the other kinds
            /// sit at anchored position zero.
            /// </summary>
            private const float cardThumbnailOffset = -17.5f;
            private const float accessoryThumbnailOffset = -17.5f;

            private BattleResultItemPanelParameter.ItemInfo info;

            public CardThumbnail cardThumbPrefab;
            public AccessoryThumbnail accessoryThumbPrefab;
            public EnhancementItemThumbnail enhancementThumbPrefab;
            public ItemThumbnail itemThumbPrefab;

            public static float TotalWaitTime
            {
                get
                {
                    return 1.0f + 0.5f + 1.0f;
                }
            }

            /// <summary>
            /// セットアップ
            /// </summary>
            /// <param name="info"></param>
            public bool Setup(BattleResultItemPanelParameter.ItemInfo info)
            {
                // A cleared item shows the black box and leaves the gold and silver boxes as they
                // are; otherwise exactly one of gold or silver is shown.
                clearFrame.SetActive(info.clearItem);
                dropOpenAnime.SetActive(false);
                if (info.clearItem)
                {
                    blackBox.SetActive(true);
                }
                else
                {
                    goldBox.SetActive(info.goldTreatureBox && !info.clearItem);
                    silverBox.SetActive(!info.goldTreatureBox && !info.clearItem);
                }
                
                // Quantity and thumbnail stay hidden until Play or Skip opens the box.
                stackText.text = info.quantity.ToString();
                stackText.gameObject.SetActive(false);
                itemThumnailRoot.gameObject.SetActive(false);
                // Lights the first itemRare of three stars: itemRare 2 lights stars 0 and 1, 0 or
                // less lights none, 3 or more lights all; stars needs at least three entries.
                for (int i = 0; i < 3; ++i)
                {
                    stars[i].SetActive(i < info.itemRare);
                }

                this.info = info;
                
                // Returns false when the thumbnail could not be built; the box is set up either
                // way.
                return ChangeItemThumbnail();
            }

            /// <summary>
            /// 開けるアニメーション演出
            /// </summary>
            public void Play()
            {
                dropOpenAnime.SetActive(true);

                // The delayed reveal is not kept, so a Skip before it fires does not stop it; it
                // then repeats the same activations Skip already made.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    stackText.gameObject.SetActive(true);
                    goldBox.SetActive(false);
                    silverBox.SetActive(false);
                    blackBox.SetActive(false);
                    itemThumnailRoot.gameObject.SetActive(true);
                });
            }

            /// <summary>
            /// Shows the opened state at once and stops the opening effect, whether or not Play
            /// ran.
            /// </summary>
            public void Skip()
            {
                if (dropOpenAnime != null)
                {
                    dropOpenAnime.SetActive(false);
                }

                stackText.gameObject.SetActive(true);
                goldBox.SetActive(false);
                silverBox.SetActive(false);
                blackBox.SetActive(false);
                itemThumnailRoot.gameObject.SetActive(true);
            }

            /// <summary>
            /// Thumbnailの作製
            /// </summary>
            private bool ChangeItemThumbnail()
            {
                try
                {
                    // itemCategory is cast straight to ItemCategory; any exception from the
                    // lookup, the casts or the prefab setup ends in the catch block.
                    var masterItemCategory = (ItemCategory)info.itemCategory;
                    var masterData = ResourceUtil.ConvertToMasterData(masterItemCategory, info.itemId);
                    // Each branch clones the matching prefab under itemThumnailRoot, fills it from
                    // the master data cast to that kind's type, activates it and places it; master
                    // data of the wrong type throws at the cast.
                    switch (masterItemCategory)
                    {
                        case ItemCategory.Card:
                            {
                                var cardThumb = GameObject.Instantiate(cardThumbPrefab);
                                cardThumb.transform.SetParent(itemThumnailRoot.transform);
                                cardThumb.SetData((MasterCardData)masterData);
                                cardThumb.gameObject.SetActive(true);
                                cardThumb.SetEvolutionBgs(false);
                                cardThumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, cardThumbnailOffset);
                                break;
                            }
                        case ItemCategory.Accessory:
                            {
                                var accessoryThumb = GameObject.Instantiate(accessoryThumbPrefab);
                                accessoryThumb.transform.SetParent(itemThumnailRoot.transform);
                                accessoryThumb.SetData((MasterAccessoryData)masterData);
                                accessoryThumb.gameObject.SetActive(true);
                                accessoryThumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, accessoryThumbnailOffset);
                                break;
                            }
                        case ItemCategory.EnhancementItem:
                            {
                                var enchancementThumb = GameObject.Instantiate(enhancementThumbPrefab);
                                enchancementThumb.transform.SetParent(itemThumnailRoot.transform);
                                enchancementThumb.SetData((MasterEnhancementItemData)masterData);
                                enchancementThumb.gameObject.SetActive(true);
                                enchancementThumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                break;
                            }
                        // Any other category uses the generic item thumbnail with the uncast
                        // master data.
                        default:
                            {
                                var itemThumb = GameObject.Instantiate(itemThumbPrefab);
                                itemThumb.transform.SetParent(itemThumnailRoot.transform);
                                itemThumb.SetData(masterData);
                                itemThumb.gameObject.SetActive(true);
                                itemThumb.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                                break;
                            }
                    }
                    return true;
                }
                catch (System.Exception)
                {
                    // Errors are logged with the item info and become a false result instead of
                    // reaching the caller; a thumbnail cloned before the failure stays under the
                    // root.
                    Debug.LogError("ItemThumbnail Create Error: " + info);
                    return false;
                }
            }
        }
    }
}
