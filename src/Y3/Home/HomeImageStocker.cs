/*
 * Collects sprites for the cards of a deck into StillImages, preferring each card's full-size
 * image and falling back to its character image when none is found.
 */
using System.Collections.Generic;
using UnityEngine;
using biscuit.Utils;
using Y3.Data;

namespace Y3.Home
{
    public class HomeImageStocker : MonoBehaviour {
        public List<Sprite> StillImages;
        public List<Sprite> StillEvolutionImages;
        public List<Sprite> BannerImages;

        /// <summary>
        /// Appends to StillImages without clearing it, so a second call adds the deck's images
        /// again. Each card contributes one sprite, and each evolved card one more. For example, a
        /// deck of three cards with one at evolution_level 2 yields four entries, with the evolved
        /// card's image followed directly by its base card's image.
        /// </summary>
        public void SetDeckData(DeckData deck) {
            foreach (CardDataWithSupport card in deck.cards) {
                var card_id = card.MasterData().image_id;
                Debug.Log(card_id);
                var still = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(card_id);
                if (still != null)
                {
                    StillImages.Add(still);
                }
                else
                {
                    StillImages.Add(SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(card_id));
                }
                // 進化後進化前画像をとってくる
                if (card.evolution_level > 1) {
                    // The base card's master data is found through base_card_id, and the same
                    // full-size-then-character fallback is applied to its image_id.
                    var card_base = MasterDataStore.GetCardData(card.MasterData().base_card_id);
                    var card_base_id = card_base.image_id;
                    Debug.Log(card_base_id);
                    var evolutionBeforeStill = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(card_base_id);

                    if (evolutionBeforeStill != null)
                    {
                        StillImages.Add(evolutionBeforeStill);
                    }
                    else
                    {
                        StillImages.Add(SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(card_base_id));
                    }
                }

            }
        }
    }
}
