/*
 * Chooses navigator character sprites and caches them by character number. GetNaviCharacterImage
 * maps each menu category to a fixed pool of NAVI_ID values and draws one with
 * UnityEngine.Random.Range. RANDOM, LOGIN_BONUS and any other unlisted category draw from every ID
 * except ALL. GetNaviSprite loads a picked ID from the asset bundle "ui/navi_NNN" through
 * GameResourceManager and keeps it in a static dictionary. UnLoadNavigatorTexture empties that
 * dictionary after unloading each sprite and its bundle.
 */
namespace Y3.Utils
{
	using UnityEngine;
        using System;
        using System.Linq;
        using System.Collections.Generic;
        using biscuit.Utils;

	public static class NavigatorTextureContainer
	{
		public enum NAVI_CATEGORY
		{
			RANDOM,
			BRAVE_MENU,
			ITEM_MENU,
			ALBUM_MENU,
			STORY,

			LOGIN_BONUS
		}

                /// <summary>
                /// Values double as resource numbers, so 102 loads navi_102. ALL = 0 is a wildcard
                /// for GetRandomNavi(out, params) and is removed from every random pool.
                /// </summary>
                public enum NAVI_ID
                {
                        YUUNA_YUUKI = 1,
                        MIMORI_TOUGOU_A = 2,
                        FUU_INUBOUSAKI = 3,
                        ITSUKI_INUBOUSAKI = 4,
                        KARIN_MIYOSHI = 5,
                        SUMI_WASIO = 6,
                        GIN_MINOWA = 7,
                        SONOKO_NOGI = 8,
                        WAKABA_NOGI = 9,
                        TAMAKO_DOI = 10,
                        ANZU_IYOJIMA = 11,
                        CHIKAGE_KOORI = 12,
                        YUUNA_TAKASHIMA = 13,
                        UTANO_SHIRATORI = 14,
                        NOGI_SONOKO_JC = 15,
                        SEKKA_AKIHARA = 16,
                        NATSUME_KOHAGURA = 17,
                        HINATA_KAMISATO = 18,
                        MITO_FUJIMORI = 19,
                        /// <summary>
                        /// Has its own sprite under 102, but ConverToCharaId maps it to the
                        /// character number 2.
                        /// </summary>
                        MIMORI_TOUGOU_B = 102,
                        ALL = 0,
                }


                /// <summary>
                /// Runs once before first use, so spriteContainer is never null when the methods
                /// read it.
                /// </summary>
                static NavigatorTextureContainer()
                {
                        spriteContainer = new Dictionary<long, Sprite>();
                        spriteContainer.Clear();
                }
                public static Sprite GetNaviCharacterImage(NAVI_CATEGORY cat)
                {
                        switch (cat)
                        {
                                case NAVI_CATEGORY.BRAVE_MENU:
                                        {
                                                return GetBraveMenuNavi();
                                        }
                                case NAVI_CATEGORY.ITEM_MENU:
                                        {
                                                return GetItemMenuNavi();
                                        }
                                case NAVI_CATEGORY.ALBUM_MENU:
                                        {
                                                return GetAlbumNavi();
                                        }
                                case NAVI_CATEGORY.STORY:
                                        {
                                                return GetStoryNavi();
                                        }
                                default:
                                        {
                                                return GetRandomNavi();
                                        }
                        }
                }
                //野木そのこ(J.C.STAFFver)やナビキャラ(2)などの複数キャラは、エフェクトなどを
                //実行する際処理を別にしたいのでNaviメソッドのパラメータにはNavi_ID以外を使う。
                //メソッド内で固定ないしはランダムでキャラIDを設定し直すメソッド。
                public static int ConverToCharaId(NAVI_ID idx)
                {
                        // Only MIMORI_TOUGOU_B changes: 102 becomes 2; every other value is
                        // returned as its own number, including ALL as 0.
                        int result = (int)idx;
                        if (idx == NAVI_ID.MIMORI_TOUGOU_B) result = (int)NAVI_ID.MIMORI_TOUGOU_A;
                        return result;
                }
                public static int GetCount()
                {
                        // Counts cached sprites, not available characters.
                        return spriteContainer.Count;
                }

                public static void UnLoadNavigatorTexture()
                {
                        // For key 7 the bundle name is "ui/navi_007", matching what GetNaviSprite
                        // loaded; the dictionary is cleared afterwards so later requests reload.
                        foreach (var v in spriteContainer)
                        {
                                Resources.UnloadAsset(v.Value);
                                string key = string.Format("ui/navi_{0:000}", v.Key);
                                SingletonMonoBehaviour<GameResourceManager>.Instance.UnloadAssetBundle(key);
                        }
                        spriteContainer.Clear();
                }
                public static Sprite GetRandomNavi(out NAVI_ID index, params NAVI_ID[] ids)
                {
                        // ALL expands to every other ID only when it is the sole argument;
                        // otherwise the arguments are the candidates as given. An empty array
                        // makes Range(0, 0) return 0 and GetValue(0) throw.
                        if ((ids.Length == 1) && ids[0] == NAVI_ID.ALL)
                        {
                                List<NAVI_ID> idlist = new List<NAVI_ID>(Enum.GetValues(typeof(NAVI_ID)) as NAVI_ID[]);
                                idlist.Remove(NAVI_ID.ALL);
                                // The int overload of Random.Range excludes its maximum: 21 enum
                                // values minus ALL leave 20 candidates, indices 0 through 19.
                                index = idlist.ElementAt(UnityEngine.Random.Range(0, idlist.Count));
                        }
                        else
                        {
                                // Array.GetValue returns object, hence the cast back to NAVI_ID.
                                index = (NAVI_ID)ids.GetValue(UnityEngine.Random.Range(0, ids.Length));
                        }
                        Debug.Log(index);
                        // index reports the picked ID as is, before any ConverToCharaId mapping.
                        return GetNaviSprite((int)index);
                }

                static Sprite GetRandomNavi()
                {
                        List<NAVI_ID> idlist = new List<NAVI_ID>(Enum.GetValues(typeof(NAVI_ID)) as NAVI_ID[]);
                        idlist.Remove(NAVI_ID.ALL);
                        NAVI_ID rndtype = idlist.ElementAt(UnityEngine.Random.Range(0, idlist.Count));
                        return GetNaviSprite((int)rndtype);
                }

                static Sprite GetBraveMenuNavi()
                {
                        // Each call picks one of these five with equal chance, since Range(0, 5)
                        // yields 0 to 4.
                        NAVI_ID[] ids = new NAVI_ID[] { NAVI_ID.SONOKO_NOGI, NAVI_ID.KARIN_MIYOSHI, NAVI_ID.ITSUKI_INUBOUSAKI, NAVI_ID.TAMAKO_DOI, NAVI_ID.CHIKAGE_KOORI };
                        return GetNaviSprite((int)ids[UnityEngine.Random.Range(0, ids.Length)]);
                }

                static Sprite GetItemMenuNavi()
                {
                        NAVI_ID[] ids = new NAVI_ID[] { NAVI_ID.HINATA_KAMISATO, NAVI_ID.MITO_FUJIMORI, NAVI_ID.NOGI_SONOKO_JC };
                        return GetNaviSprite((int)ids[UnityEngine.Random.Range(0, ids.Length)]);
                }

                static Sprite GetAlbumNavi()
                {
                        // MIMORI_TOUGOU_B here loads navi_102, not navi_002.
                        NAVI_ID[] ids = new NAVI_ID[] { NAVI_ID.GIN_MINOWA, NAVI_ID.MIMORI_TOUGOU_B, NAVI_ID.FUU_INUBOUSAKI, NAVI_ID.ANZU_IYOJIMA, NAVI_ID.YUUNA_TAKASHIMA };
                        return GetNaviSprite((int)ids[UnityEngine.Random.Range(0, ids.Length)]);
                }

                static Sprite GetStoryNavi()
                {
                        NAVI_ID[] ids = new NAVI_ID[] { NAVI_ID.YUUNA_YUUKI, NAVI_ID.SUMI_WASIO, NAVI_ID.WAKABA_NOGI, NAVI_ID.UTANO_SHIRATORI, NAVI_ID.SEKKA_AKIHARA, NAVI_ID.NATSUME_KOHAGURA };
                        return GetNaviSprite((int)ids[UnityEngine.Random.Range(0, ids.Length)]);
                }
                // Key存在しなければ作成する
                // result : すでに辞書に存在していればそのSprite, 新たにロードしたならそのSpriteをキーに追加して返す。
                private static Sprite GetNaviSprite(long id)
                {
                        Sprite result = null;
                        // Zero-pads to three digits: 6 gives "navi_006" and 102 gives "navi_102".
                        // The bundle is "ui/" plus this string, and the asset name is this string
                        // alone.
                        string resouceKey = string.Format("navi_{0:000}", id);
                        if (spriteContainer.TryGetValue(id, out result))
                        {
                                // A stored entry also counts as null when its Sprite has been
                                // destroyed, since Unity's == treats destroyed objects as null;
                                // then it is reloaded and the entry replaced.
                                if (result == null)
                                {
                                        SingletonMonoBehaviour<GameResourceManager>.Instance.LoadAssetBundle("ui/" + resouceKey);
                                        result = SingletonMonoBehaviour<GameResourceManager>.Instance.GetResource<Sprite>("ui/" + resouceKey, resouceKey);
                                        if (result == null)
                                        {
                                                // The fallback sprite is returned without being
                                                // cached, so the next request for this ID tries the
                                                // bundle again.
                                                return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                                        }
                                        spriteContainer.Remove(id);
                                        spriteContainer.Add(id, result);
                                }
                                else
                                {
                                        return result;
                                }
                        }
                        else
                        {
                                SingletonMonoBehaviour<GameResourceManager>.Instance.LoadAssetBundle("ui/" + resouceKey);
                                result = SingletonMonoBehaviour<GameResourceManager>.Instance.GetResource<Sprite>("ui/" + resouceKey, resouceKey);
                                if (result == null)
                                {
                                        return Resources.Load<Sprite>("Textures/NotFondTexture/card_icon_404");
                                }
                                spriteContainer.Add(id, result);
                        }
                        return result;
                }

                /// <summary>
                /// Keyed by the NAVI_ID number, not the ConverToCharaId result. It is static and
                /// shared by every method, so entries persist until UnLoadNavigatorTexture.
                /// </summary>
                private static Dictionary<long, Sprite> spriteContainer;
        }

}
