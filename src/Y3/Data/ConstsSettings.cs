/*
 * Shared game constants and lookups: per-element text ids and display colors, level and time
 * limits, and switch-based conversions from enums to strings, array indexes and master data
 * records. Every method is stateless, and unmatched enum values fall back to an empty string,
 * index 0 or null rather than throwing. GetMasterData routes an item category to the
 * MasterDataStore getter for that kind, with several currency categories sharing GetItemData.
 */
using System;
using System.Collections.Generic;
using Y3.Utils;
using UnityEngine;

namespace Y3.Data
{
    public static class ConstsSettings
    {
        /// <summary>
        /// Maps each element, including All, to the text id for its label; reading an element not
        /// listed here through the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Element, TextData.IDs> displayNames = new Dictionary<Element, TextData.IDs>
		{
			{ Element.All, TextData.IDs.All },
			{ Element.Red, TextData.IDs.Element_1 },
			{ Element.Blue, TextData.IDs.Element_2 },
			{ Element.Green, TextData.IDs.Element_3 },
			{ Element.Yellow, TextData.IDs.Element_4 },
			{ Element.Violet, TextData.IDs.Element_5 }
		};

        /// <summary>
        /// Byte values divided by 255.0 give Unity 0–1 components, e.g. 197/255 ≈ 0.773 for Red's
        /// red channel; All uses plain white.
        /// </summary>
        public static Dictionary<Element, Color> colors = new Dictionary<Element, Color>
		{
			{ Element.All, Color.white },
            { Element.Red, new Color(197f/255.0f, 61f/255.0f, 67f/255.0f, 255f/255.0f) },
            { Element.Blue, new Color(90f/255.0f, 121f/255.0f, 186f/255.0f, 255f/255.0f) },
            { Element.Green, new Color(130f/255.0f, 174f/255.0f, 70f/255.0f, 255f/255.0f) },
            { Element.Yellow, new Color(230f/255.0f, 180f/255.0f, 34f/255.0f, 255f/255.0f) },
            { Element.Violet, new Color(136f/255.0f, 72f/255.0f, 152f/255.0f, 255f/255.0f) },
		};

        public const int MaxSkillLevel = 20;// スキルレベルMax

        public const int WeekdayRecoveryTime = 60 * 60;

        public const int ShopBirthLimit = 1900;//年月日が指定されてる時に可能な日付の制限

        /// <summary>
        /// Casts the raw int to Range and returns the text for near, far or middle; any other
        /// value, including one not defined in Range, gives an empty string.
        /// </summary>
        public static string AttackType2String(int type) 
        {
            switch ((Range)type)
            {
                case Range.Near:
                    return ConvertUtil.ConvertToString(TextData.IDs.Deck_Sort_Near);
                case Range.Far:
                    return ConvertUtil.ConvertToString(TextData.IDs.Deck_Sort_Far);
                case Range.Middle:
                    return ConvertUtil.ConvertToString(TextData.IDs.Deck_Sort_Middle);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives positions 0–4 to the five colored elements; All and any other value also map to 0,
        /// so the result alone cannot tell them apart from Red.
        /// </summary>
        public static int Element2Index(Element element)
        {
            switch (element)
            {
                case Element.Red:
                    return 0;
                case Element.Blue:
                    return 1;
                case Element.Green:
                    return 2;
                case Element.Yellow:
                    return 3;
                case Element.Violet:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// N, R, SR and SSR map to 0–3; any other value falls back to 0, the same as N.
        /// </summary>
        public static int Rarity2Index(AccessoryRarity rarity)
        {
            switch (rarity)
            {
                case AccessoryRarity.N:
                    return 0;
                case AccessoryRarity.R:
                    return 1;
                case AccessoryRarity.SR:
                    return 2;
                case AccessoryRarity.SSR:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Same 0–3 mapping for card rarity, with the same fallback to 0.
        /// </summary>
        public static int Rarity2Index(CardRarity rarity)
        {
            switch (rarity)
            {
                case CardRarity.N:
                    return 0;
                case CardRarity.R:
                    return 1;
                case CardRarity.SR:
                    return 2;
                case CardRarity.SSR:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Looks the id up in the store for its category; MiscItem and the three point currencies
        /// all read from GetItemData, and an unlisted category returns null. Callers receive the
        /// base type and cast to the concrete record they expect.
        /// </summary>
        public static BaseMasterData GetMasterData(ItemCategory category, long itemId)
        {
            switch (category)
            {
                case ItemCategory.Card:
                    return MasterDataStore.GetCardData(itemId);
                case ItemCategory.Accessory:
                    return MasterDataStore.GetAccessoryData(itemId);
                case ItemCategory.EnhancementItem:
                    return MasterDataStore.GetEnhancementItemData(itemId);
                case ItemCategory.EvolutionItem:
                    return MasterDataStore.GetEvolutionItemData(itemId);
                case ItemCategory.StaminaItem:
                    return MasterDataStore.GetStaminaItemData(itemId);
                case ItemCategory.MiscItem:
                    return MasterDataStore.GetItemData(itemId);
                case ItemCategory.RoomItem:
                    return MasterDataStore.GetRoomItemData(itemId);
                case ItemCategory.GameCoinPoint:
                    return MasterDataStore.GetItemData(itemId);
                case ItemCategory.FriendPoint:
                    return MasterDataStore.GetItemData(itemId);
                case ItemCategory.BillingPoint:
                    return MasterDataStore.GetItemData(itemId);
                case ItemCategory.GachaTicket:
                    return MasterDataStore.GetGachaTicketData(itemId);
                case ItemCategory.ClubActivityRequest:
                    return MasterDataStore.GetClubActivityData(itemId);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every master_id divisible by 3 counts as high rare, e.g. 3, 6 and 9 do while 4 and 5 do
        /// not; a null item throws when master_id is read.
        /// </summary>
        public static bool IsHighRareItem(EnhancementItemData item)
        {
            return (item.master_id % 3) == 0;
        }

        /// <summary>
        /// Same divisible-by-3 rule applied to stamina items.
        /// </summary>
        public static bool IsHighRareItem(StaminaItemData item)
        {
            return (item.master_id % 3) == 0;
        }


    }
}
