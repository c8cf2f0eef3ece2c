/*
 * Resolves sprites and master data for items and other UI content. Item icons sit in a static
 * cache keyed by image id, filled from Textures/Item on first use of the class and extended on
 * demand by GetItemSprite. Fixed icons, backgrounds and icon arrays come from the
 * ResourceUtilStore singleton. The per-item getters look up master data for an image_id and pass
 * it to GetItemSprite. CreateThumbnail builds a thumbnail under a parent from what
 * ConvertToMasterData returns for a category and id. UnloadAll empties the item cache and destroys
 * the store copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Y3.Data;
using System;
using UniRx;

namespace Y3.Utils
{
    public static class ResourceUtil
    {
        /// <summary>
        /// Selects which element icon array GetElementIcon reads; None, L and any undefined value
        /// all use elementIcons.
        /// </summary>
        public enum Size
        {
            None = 0,
            S = 1,
            M = 2,
            L = 3,
            CS = 4
        }

        /// <summary>
        /// Folder holding the item icons, used both for the preload in the static constructor and
        /// as the path prefix in GetItemSprite.
        /// </summary>
        private const string ItemIconLocation = "Textures/Item";
        /// <summary>
        /// Prefix to which GetBraveIcon appends a four-digit image id.
        /// </summary>
        private const string BraveIconLocation = "Textures/Bravesystem/brave_system_";

        //Itemのアイコン画像
        private static Dictionary<long, Sprite> itemImageContainer;

        /// <summary>
        /// Runs once, before the first use of ResourceUtil, and preloads every sprite in the item
        /// folder keyed by its name parsed as a long. Each sprite there must be named with digits
        /// only: long.Parse throws otherwise, and an exception here leaves the whole class
        /// unusable. Names with the same number, such as 42 and 042, share one key, and the later
        /// sprite replaces the earlier.
        /// </summary>
        static ResourceUtil()
        {
            itemImageContainer = new Dictionary<long, Sprite>();
            itemImageContainer.Clear();
            var sprites = Resources.LoadAll<Sprite>(ItemIconLocation);
            foreach (var sprite in sprites)
            {
                itemImageContainer[long.Parse(sprite.name)] = sprite;
            }
        }

        /// <summary>
        /// Itemのアイコン画像を取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>アイコン画像</returns>
        public static Sprite GetItemSprite(long id)
        {
            // Cached sprites are returned directly; a cache miss loads a single file from
            // Resources.
            Sprite ret = null;
            itemImageContainer.TryGetValue(id, out ret);
            if (ret == null)
            {
                // The id is zero-padded to at least five digits, so id 42 loads
                // Textures/Item/00042 and 123456 loads Textures/Item/123456; a found sprite is
                // cached under the id.
                var path = string.Format("{0}/{1:00000}", ItemIconLocation, id);
                var sprite = UnityEngine.Resources.Load<Sprite>(path);
                if (sprite != null)
                {
                    itemImageContainer.Add(id, sprite);
                    return sprite;
                }

                // A missing file is not cached, so every later call for that id tries
                // Resources.Load again before returning the store's not-found sprite.
                return GetNotFoundTexture();
            }

            return ret;
        }

        /// <summary>
        /// リソースをすべてアンロード
        /// </summary>
        public static void UnloadAll()
        {
            UnloadItemSprite();
            // Destroys the store's copy; the next Instance access loads a fresh one.
            ResourceUtilStore.Unload();
        }

        /// <summary>
        ///　アイテムの画像キャッシュのアンロード(シーン遷移時想定)
        /// </summary>
        public static void UnloadItemSprite()
        {
            foreach (var keyValue in itemImageContainer)
            {
                Resources.UnloadAsset(keyValue.Value);
            }
            // The static constructor does not run again, so after this item icons come back only
            // one at a time through the on-demand load in GetItemSprite.
            itemImageContainer.Clear();
        }

        /// <summary>
        /// 勇者システム画像ロード
        /// </summary>
        public static Sprite GetBraveIcon(long imageId)
        {
            // Not cached: each call loads from Resources. The id is padded to four digits, so 7
            // becomes brave_system_0007, and the 0000 image is used when that load returns null.
            return UnityEngine.Resources.Load<Sprite>(BraveIconLocation + imageId.ToString("D4")) ??
                    UnityEngine.Resources.Load<Sprite>(BraveIconLocation + "0000");
        }

        /// <summary>
        /// 冒険アイコン画像取得
        /// </summary>
        public static Sprite GetAdventureIcon(long adventureId)
        {
            return ResourceUtilStore.Instance.adventureIcon;
        }

        /// <summary>
        /// ガチャチケットアイコン画像取得
        /// </summary>
        public static Sprite GetGachaTicketIcon(long itemId)
        {
            return GetItemSprite(itemId);
        }

        public static Sprite GetClubActivityIcon(long itemId)
        {
            // The icon is chosen by the master record's image_id, not by the item id passed in;
            // the same holds for the enhancement, stamina and evolution getters below.
            return GetItemSprite(MasterDataStore.GetClubActivityData(itemId).image_id);
        }

        /// <summary>
        /// 強化アイテムアイコン画像取得
        /// </summary>
        public static Sprite GetEnhancementItemIcon(long itemId)
        {
            return GetItemSprite(MasterDataStore.GetEnhancementItemData(itemId).image_id);
        }

        /// <summary>
        /// スタミナアイテムアイコン画像取得
        /// </summary>
        public static Sprite GetStaminaItemIcon(long itemId)
        {
            return GetItemSprite(MasterDataStore.GetStaminaItemData(itemId).image_id);
        }

        /// <summary>
        /// 進化アイテムアイコン画像取得
        /// </summary>
        public static Sprite GetEvolutionItemIcon(long itemId)
        {
            return GetItemSprite(MasterDataStore.GetEvolutionItemData(itemId).image_id);
        }

        /// <summary>
        /// 課金ポイントアイコン画像取得
        /// </summary>
        public static Sprite GetBillingPointIcon()
        {
            return ResourceUtilStore.Instance.billingIcon;
        }

        /// <summary>
        /// ゲームコインアイコン画像取得
        /// </summary>
        public static Sprite GetGameCoinPointIcon()
        {
            return ResourceUtilStore.Instance.gameCoinIcon;
        }

        /// <summary>
        /// フレンドポイントアイコン画像取得
        /// </summary>
        public static Sprite GetFreindPointIcon()
        {
            return ResourceUtilStore.Instance.friendPointIcon;
        }

        /// <summary>
        /// カード背景画像取得
        /// </summary>
        public static Sprite GetCardBackGroundIcon()
        {
            return ResourceUtilStore.Instance.cardBackGroundIcon;
        }
        /// <summary>
        /// 課金ショップアイテム背景画像取得
        /// </summary>
        public static Sprite GetBillingShopItemBg()
        {
            return ResourceUtilStore.Instance.billingShopItemBg;
        }
        /// <summary>
        /// ゲームコインショップアイテム背景画像取得
        /// </summary>
        public static Sprite GetGameCoinShopItemBg()
        {
            return ResourceUtilStore.Instance.gameCoinShopItemBg;
        }
        /// <summary>
        /// 勇者の証ショップアイテム背景画像取得
        /// </summary>
        public static Sprite GetBraveCoinShopItemBg()
        {
            return ResourceUtilStore.Instance.braveCoinShopItemBg;
        }

        /// <summary>
        /// 勇者の証アイコン画像取得
        /// </summary>
        public static Sprite GetBraveCoinPointIcon()
        {
            return ResourceUtilStore.Instance.braveCoinIcon;
        }
        /// <summary>
        /// スタミナアイテムアイコン画像取得
        /// </summary>
        public static Sprite GetStaminaItemIcon()
        {
            return ResourceUtilStore.Instance.staminaItemIcon;
        }

        /// <summary>
        /// レアリティアイコン画像取得
        /// </summary>
        /// <param name="index">0~6:N,R...,0(=>None)</param>
        public static Sprite GetRarityIcon(int index)
        {
            // The index goes straight into rarityIcons, so it must lie within the bounds of the
            // array set on the store asset, or the array access throws.
            return ResourceUtilStore.Instance.rarityIcons[index];
        }

        public static Sprite GetRarityIcon(CardRarity cardrarity)
        {
            // ConstsSettings maps the rarity to an index into rarityIcons.
            int index = ConstsSettings.Rarity2Index(cardrarity);
            return GetRarityIcon(index);
        }

        public static Sprite GetRarityIcon(AccessoryRarity rarity)
        {
            int index = ConstsSettings.Rarity2Index(rarity);
            return GetRarityIcon(index);
        }

        /// <summary>
        /// 画像が見つからなかったときに使う画像を返却するメソッド
        /// </summary>
        public static Sprite GetNotFoundTexture()
        {
            return ResourceUtilStore.Instance.notFondTexture;
        }

        /// <summary>
        /// 属性アイコン取得
        /// </summary>
        public static Sprite GetElementIcon(int index, Size size = Size.None)
        {
            // Each size reads its own array from the store with the same index; Size.L has no case
            // and lands in default, which uses the same elementIcons array as None.
            switch (size)
            {
                //none=L
                case Size.None:
                    return ResourceUtilStore.Instance.elementIcons[index];
                case Size.S:
                    return ResourceUtilStore.Instance.element_S_Icons[index];
                case Size.M:
                    return ResourceUtilStore.Instance.element_M_Icons[index];
                case Size.CS:
                    return ResourceUtilStore.Instance.element_CS_Icons[index];
                default:
                    return ResourceUtilStore.Instance.elementIcons[index];
            }

        }

        public static Sprite GetElementIcon(Y3.Data.Element element, Size size = Size.None)
        {
            // Shifts the enum value down by one, so an element whose value is 1 reads index 0 of
            // the chosen array; a value of 0 gives -1 and the array access throws.
            var index = (int)element - 1;
            return GetElementIcon(index, size);
        }

        /// <summary>
        /// Resolves the master data first, then creates and fills the thumbnail type that fits the
        /// category under parent. The tuple holds the master data, its name and a description. Only
        /// cards carry a description, and categories without a case create nothing and return empty
        /// strings.
        /// </summary>
        public static Tuple<BaseMasterData, string, string> CreateThumbnail(ItemCategory category, long masterId, RectTransform parent)
        {
            var baseMaster = ConvertToMasterData(category, masterId);
            switch (category)
            {
                case ItemCategory.Card:
                    CardThumbnail.Create(parent, false).SetData((MasterCardData)baseMaster);
                    return Tuple.Create(baseMaster, ((MasterCardData)baseMaster).name, ((MasterCardData)baseMaster).description);
                case ItemCategory.Accessory:
                    AccessoryThumbnail.Create(parent, false).SetData((MasterAccessoryData)baseMaster);
                    return Tuple.Create(baseMaster, ((MasterAccessoryData)baseMaster).name, string.Empty);
                case ItemCategory.EnhancementItem:
                    EnhancementItemThumbnail.Create(parent, false).SetData((MasterEnhancementItemData)baseMaster);
                    // Enhancement items get their own thumbnail type, but the name is read through
                    // MasterItemData, so their master object has to be one for the cast to
                    // succeed.
                    return Tuple.Create(baseMaster, ((MasterItemData)baseMaster).name, string.Empty);
                case ItemCategory.EvolutionItem:
                case ItemCategory.StaminaItem:
                case ItemCategory.MiscItem:
                case ItemCategory.RoomItem:
                case ItemCategory.GameCoinPoint:
                case ItemCategory.FriendPoint:
                case ItemCategory.BillingPoint:
                case ItemCategory.BraveCoin:
                case ItemCategory.GachaTicket:
                case ItemCategory.ClubActivityRequest:
                case ItemCategory.AdventureBook:
                case ItemCategory.BraveSystem:
                case ItemCategory.BundleAdventureBook:
                    // All these categories share the generic ItemThumbnail, and the name cast
                    // requires the resolved master object to be a MasterItemData.
                    ItemThumbnail.Create(parent, false).SetData(baseMaster);
                    return Tuple.Create(baseMaster, ((MasterItemData)baseMaster).name, string.Empty);
                default:
                    return Tuple.Create(baseMaster, string.Empty, string.Empty);
            }
        }

        public static BaseMasterData ConvertToMasterData(string contentType, long masterId)
        {
            // Parses the category name into ItemCategory with None as the fallback; None has no
            // case below and reaches the default branch.
            return ConvertToMasterData((int)ConvertUtil.ToEnum<ItemCategory>(contentType, ItemCategory.None), masterId);
        }

        public static BaseMasterData ConvertToMasterData(int contentType, long masterId)
        {
            // The int is cast without a range check; a value with no matching case goes to the
            // default branch.
            return ConvertToMasterData((ItemCategory)contentType, masterId);
        }

        public static BaseMasterData ConvertToMasterData(ItemCategory contentType, long masterId)
        {
            BaseMasterData master = null;

            // Catalog categories are fetched from MasterDataStore by masterId. The four point and
            // coin categories ignore masterId and build a MasterItemData on the spot, with id 1, a
            // fixed image_id for GetItemSprite and a name from TextData.
            switch (contentType)
            {
                case ItemCategory.Card:
                    master = Y3.Data.MasterDataStore.GetCardData(masterId);
                    break;

                case ItemCategory.Accessory:
                    master = Y3.Data.MasterDataStore.GetAccessoryData(masterId);
                    break;

                case ItemCategory.EnhancementItem:
                    master = Y3.Data.MasterDataStore.GetEnhancementItemData(masterId);
                    break;

                case ItemCategory.EvolutionItem:
                    master = Y3.Data.MasterDataStore.GetEvolutionItemData(masterId);
                    break;

                case ItemCategory.StaminaItem:
                    master = Y3.Data.MasterDataStore.GetStaminaItemData(masterId);
                    break;

                case ItemCategory.RoomItem:
                    master = Y3.Data.MasterDataStore.GetRoomItemData(masterId);
                    break;

                case ItemCategory.BillingPoint:
                    var billingMaster = new MasterItemData();
                    billingMaster.id = 1;
                    billingMaster.image_id = 10001;
                    billingMaster.name = ConvertUtil.ConvertToString(TextData.IDs.BillingItem);
                    master = billingMaster;
                    break;

                case ItemCategory.FriendPoint:
                    var frindPointMaster = new MasterItemData();
                    frindPointMaster.id = 1;
                    frindPointMaster.image_id = 10005;
                    frindPointMaster.name = ConvertUtil.ConvertToString(TextData.IDs.FriendPoint);
                    master = frindPointMaster;
                    break;

                case ItemCategory.GameCoinPoint:
                    var coinMaster = new MasterItemData();
                    coinMaster.id = 1;
                    coinMaster.image_id = 10002;
                    coinMaster.name = ConvertUtil.ConvertToString(TextData.IDs.Coin);
                    master = coinMaster;
                    break;

                case ItemCategory.BraveCoin:
                    var braveCoinMaster = new MasterItemData();
                    braveCoinMaster.id = 1;
                    braveCoinMaster.image_id = 10003;
                    braveCoinMaster.name = ConvertUtil.ConvertToString(TextData.IDs.BraveCoin);
                    master = braveCoinMaster;
                    break;

                case ItemCategory.BraveSystem:
                    master = Y3.Data.MasterDataStore.GetBraveSystemComponent(masterId);
                    break;

                case ItemCategory.GachaTicket:
                    master = Y3.Data.MasterDataStore.GetGachaTicketData(masterId);
                    break;

                case ItemCategory.ClubActivityRequest:
                    master = Y3.Data.MasterDataStore.GetClubActivityData(masterId);
                    break;

                case ItemCategory.AdventureBook:
                    master = Y3.Data.MasterDataStore.GetAdventureData(masterId);
                    break;
                case ItemCategory.BundleAdventureBook:
                    master = Y3.Data.MasterDataStore.GetBundleAdventureData(masterId);
                    break;
                default:
                    // Unknown categories are logged as errors and still get an object built the
                    // same way as the billing point entry, so callers receive a non-null result
                    // from this branch.
                    Debug.LogErrorFormat("Invalid ItemCategory![{0}]", contentType);
                    var defaultMaster = new MasterItemData();
                    defaultMaster.id = 1;
                    defaultMaster.image_id = 10001;
                    defaultMaster.name = ConvertUtil.ConvertToString(TextData.IDs.BillingItem);
                    master = defaultMaster;
                    break;
            }
            return master;
        }

        /// <summary>
        /// 名称取得
        /// </summary>
        /// <returns>The item name.</returns>
        /// <param name="data">Data.</param>
        public static string GetItemName(BaseMasterData data)
        {

            // Type checks run in order and the first match supplies the name; null or a type not
            // listed returns an empty string.
            var result = string.Empty;

            if (data is MasterCardData)
            {//Card

                MasterCardData cardData = (MasterCardData)data;
                result = cardData.name;

            }
            else if (data is MasterAccessoryData)
            {//Accessory

                MasterAccessoryData accessoryData = (MasterAccessoryData)data;
                result = accessoryData.name;

            }
            else if (data is MasterItemData)
            {//MasterItem
                MasterItemData itemData = (MasterItemData)data;
                result = itemData.name;
            }
            else if (data is MasterBraveSystemComponentData)
            {
                MasterBraveSystemComponentData bravesystemData = (MasterBraveSystemComponentData)data;
                result = bravesystemData.name;

            }
            else if (data is MasterAdventureData)
            {
                MasterAdventureData adventureData = (MasterAdventureData)data;
                result = adventureData.name;
            }

            return result;
        }
    }
}
