/*
 * Holds one login bonus: its category, detail id, reward items, display name, character, and two
 * messages with voice ids. Its IMasterDataLinkable members return fixed values: ID gives 0 and
 * MasterData gives null. BonusItem.Type converts the raw category id into an ItemCategory, passing
 * ItemCategory.None to ConvertUtil.ToEnum as the default.
 */
using Y3.Utils;
using System;

namespace Y3.Data
{
    public class LoginBonusData : IMasterDataLinkable<LoginBonusData, LoginBonusData, int>
    {
        public class BonusItem
        {
            public int item_category_id;    // ガシャチケットとかスタミナ回復とか
            public int amount;              // アイテムの数
            public long master_id;          // アイテムのID
            public int aquired_status;
            public int days;                //　経過日数
            
            public ItemCategory Type()
            {
                return ConvertUtil.ToEnum(this.item_category_id, ItemCategory.None);
            }
            public override string ToString ()
            {
                return Y3.Utils.ConvertUtil.DumpObject(this);
            }
        }
        
        public int bonus_category_id;                      // ログインボーナスのカテゴリー
        public long master_id;                              // ログインボーナスの明細ID
        public BonusItem[] items;
        public string name;                                 // ボーナス名
        public int character_id;                            // キャラクターID
        public string first_message;                        // 最初のメッセージ
        public string first_message_voice_id;               // 最初のメッセージ（ボイスID）
        public string second_message;                       // ２つ目のメッセージ
        public string second_message_voice_id;               // ２つ目のメッセージ（ボイスID）
        
        public int ID ()
        {
            return 0;
        }
        public LoginBonusData MasterData ()
        {
            return null;
        }
        public LoginBonusData Clone ()
        {
            // The copy is shallow, so the clone shares the same items array and BonusItem objects.
            return this.MemberwiseClone () as LoginBonusData;
        }
        public override string ToString ()
        {
            // Appends each item's dump followed by " \n"; for example, two items give "A \nB \n".
            // An empty array leaves the appended text blank, and a null items array throws
            // NullReferenceException in the loop.
            string result = string.Empty;
            foreach(BonusItem obj in items)
            {
                result += obj;
                result += " \n";
            }
            
            return string.Format ("[LoginBonusData] bonus_category_id:{0} master_id:{1} append:{2} ", bonus_category_id, master_id, result);
        }
    }
}
