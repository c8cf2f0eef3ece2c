// The game's text table: a short text for each ID, read once from the data file Resources/TextData
// (one "ID<TAB>text" line each, "\n" standing for a line break), so texts can be had before the master
// data is downloaded (the title screen's dialogs and ScenePathList's names use them).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Y3.Utils
{
    /// <summary>
    /// Texts are read lazily: the first Get, made directly or through Format, loads the whole file
    /// into table, and every later call only looks up that dictionary.
    /// </summary>
    public static class TextData
    {
        /// <summary>Every text the code asks for. None (0) is the "no text" of an unset field.</summary>
        public enum IDs
        {
            /// <summary>
            /// Load matches these names against the file's first column with Enum.TryParse, which
            /// is case-sensitive here and also accepts a number, so a line keyed "5" feeds the ID
            /// whose value is 5. Renaming an ID, or reordering IDs that such numeric lines rely on,
            /// changes which text it gets.
            /// </summary>
            None, Accessory, AcssGetTime, AcssQuantity, Active_Skill, Albm_Day, Albm_Event, Albm_Story, All,
            BillingItem, BraveCoin, CacheDeleteAlert, Cancel, Card, Card_Enh_Result1_title,
            Card_Enh_Result2_title, Card_Enh_Warning, Card_Enh_lvmax_msg, Card_Evolution_First,
            Card_Evolution_Fourth, Card_Evolution_Second, Card_Evolution_Third, ChangedDate,
            Cl_Activity_Receive_1, Cl_Activity_Request, Cl_Activity_Request_1, Cl_Activity_TabRecive,
            Cl_Activity_TabSend, Cl_Complete, Cl_Confirm_Delete, Cl_QuickFinish_MSG, Cl_QuickFinish_OK,
            Cl_QuickFinish_Title, Cl_Title, Cl_UnComplete, Cl_Warning_Locked, Cl_Warning_Recieve_MSG,
            Cl_Warning_Recieve_Title, Cl_Warning_Send_MSG, Cl_Warning_Send_Title, Close, Coin, Confirm,
            Confirm_HighRare, Cost, Data_Takeover, Deck, Deck_Label_ATK, Deck_Label_Cost, Deck_Label_Crit,
            Deck_Label_DateRecieved, Deck_Label_Funbari, Deck_Label_HP, Deck_Label_RangeType, Deck_Label_SP,
            Deck_Label_Speed, Deck_Sort_Far, Deck_Sort_Middle, Deck_Sort_Near, DisplayOrder, DoRetry, Element,
            ElementItem, Element_1, Element_2, Element_3, Element_4, Element_5, Empty, EnhanceMaterial,
            Enhancement, EventStamina, Evolution, ExpPt, Fail, Fail_1, Fr_Approval_1, Fr_Approval_Nothing,
            Fr_Delete_Friend_1, Fr_FriendList_Nothing, Fr_ID_Not_Found, Fr_ID_Search, Fr_ID_Search_Own,
            Fr_Invite_1, Fr_Reject_1, Fr_Title_Approval, Fr_Title_FriendList, Fr_Title_Invite, Fr_UI_Approval,
            Fr_UI_Delete, Fr_UI_Reject, Fr_UI_Send, Fr_User_Level, FriendPoint, Gacha, Gh_Alert_Text,
            Gh_Confirm_Billing, Gh_Confirm_Billing_Pay, Gh_Confirm_Friend, Gh_Confirm_Ticket_Multi,
            Gh_Confirm_Ticket_Single, Gh_Expire, Gh_Result_Comment, Gh_Tittle_Manual, Gh_Top_Accessory,
            Gh_Top_SD_Character, Gh_UI_DetailGacha, Gh_UI_PlayGaha, Have_1, Hero, Home, Infomation,
            Infomation_Failure, Infomation_Update, InvalidDate, It_UI_UseConfirm, Item, LIST_ORDER_ASCEND,
            LIST_ORDER_DESCEND, Last_Login, Leader_Skill, Level, LoginBonus_Default, Lv, Menu,
            Menu_Dialog_Change_Data, Menu_Dialog_CopyID, Menu_Dialog_EnterName, Menu_Dialog_EnterText,
            Menu_Profile_ChangeName, Menu_Profile_Default_Msg1, Menu_Profile_Default_Msg2,
            Menu_Profile_Default_Msg3, Menu_Profile_Default_Msg4, Menu_Profile_Default_Msg5, Menu_Profile_Edit,
            Menu_Profile_FriendTXT, Menu_Profile_Id, Menu_Profile_LastLoginTXT, Menu_Profile_SkillLevel,
            Menu_Support_Contact, Menu_Support_TermOfUse, Misc, Mission, Mission_AchiementReward_title,
            Mission_Challenge, Mission_Confirm_Move, Mission_Confirm_Try, Mission_Report, Mission_Reported,
            Mission_Reward_title, Next_2, No, Notes, NothingToShowDefault, Ok, Order_Ascending,
            Order_Deascending, PleaseSelect_1, Potential, Present, Present_All_Receive, Present_History,
            Present_History_Message, Present_History_Message_Nothing, Present_List, Present_List_Message,
            Present_List_Message_Nothing, Present_Received_Title, Present_Unreceived_Description,
            Present_Unreceived_Title, Rarity, Restart, Retire, Return_Splash, Return_Title, Rm_Enhancement,
            Rm_PhotoAlbum, Room, STORY_CHAPTER_FORMAT, Search, Shop, Shop_Act_On_Settlement, Shop_BoxMax,
            Shop_BoxUpgrade_Disc, Shop_Buy1Item, Shop_BuyBoxUpperLimit, Shop_BuyComplete,
            Shop_BuyConfirmIABItemNumber, Shop_BuyConfirmRealMoney, Shop_BuyFail, Shop_BuyGoldComplete,
            Shop_BuyRecoverStamina, Shop_Buy_Card_Comp, Shop_Buy_Comp_Title, Shop_Buy_Fail_Title,
            Shop_Buy_Gold_In_Shop, Shop_Buy_IABItem_AlreadyRegister, Shop_Buy_IABItem_Update,
            Shop_ContentUseUdonForRecoverStamina, Shop_LegalInfo1, Shop_LegalInfo2, Shop_Num,
            Shop_RecoverStamina_Notice, Shop_RemainItem, Shop_StaminaMax, Shop_TitleTimeCountdownShopItem,
            Shop_TitleTradeChangeMethod, Shop_TitleTradeLaw, Shop_UnitCoinBuyItemStats, Short_1,
            Specified_Commercial_Transactions_Law_android, Stage_Alert_FullUdonEnhance,
            Stage_Alert_FullUdonExpand, Stage_Alert_FullUdonGo, Stage_Alert_FullUdonMessage,
            Stage_Alert_FullUdonTitle, Stage_Difficulty_ExtraHard, Stage_Difficulty_Hard,
            Stage_Difficulty_Normal, Stage_Episord_NoRelease, Stage_Episord_Unlock, Stage_Requirement,
            Stage_SelecteFriend_Name, Stage_SelecteFriend_PointDesc, Stage_SelecteFriend_Sort_SortAscending,
            Stage_SelecteFriend_Sort_SortDescending, Stamina, Story, Success, Success_1, Support_Skill, Until,
            Yes, down, up
        }

        /// <summary>
        /// One loaded text with its ID. Get hands out the stored instance, so every caller shares
        /// it and a change to its public text shows everywhere.
        /// </summary>
        public class Param
        {
            public IDs id;
            public string text;
            /// <summary>
            /// Lets a Param stand in string.Format or string interpolation and print its text.
            /// </summary>
            public override string ToString() => text;
        }

        /// <summary>
        /// Null until the first Get. Once loaded it is never replaced, so a file that was absent or
        /// empty at that point leaves every ID on its own name for the rest of the run.
        /// </summary>
        static Dictionary<IDs, Param> table;

        /// <summary>An ID missing from the table gives its own name as text.</summary>
        public static Param Get(IDs id)
        {
            // Load always returns a dictionary, never null, so the file is read at most once.
            if (table == null) table = Load();
            // The fallback is built fresh on each call and not stored: Get(IDs.Cancel) with no
            // Cancel line gives a new Param whose text is "Cancel".
            return table.TryGetValue(id, out var p) ? p : new Param { id = id, text = id.ToString() };
        }

        /// <summary>
        /// Fills the text's {0}-style places with the arguments; an argument that is itself an ID is
        /// replaced by its text, so Format(IDs.Success_1, IDs.Data_Takeover) reads "Data transfer succeeded".
        /// </summary>
        public static string Format(IDs id, params object[] args) =>
            string.Format(Get(id).text, (args ?? new object[0]).Select(a => a is IDs i ? Get(i).text : a).ToArray());

        /// <summary>
        /// Builds the ID-to-text map from the TextAsset named TextData under a Resources folder.
        /// Lines that do not parse are skipped rather than failing the load.
        /// </summary>
        static Dictionary<IDs, Param> Load()
        {
            var result = new Dictionary<IDs, Param>();
            var file = Resources.Load<TextAsset>("TextData");
            // No asset gives an empty table, so Get falls back to ID names instead of throwing.
            if (file == null) return result;
            // Splitting on line feeds alone copes with both LF and CRLF files, since the carriage
            // return left on each line is trimmed next.
            foreach (var line in file.text.Split('\n'))
            {
                // At most two parts are taken, so tabs inside the text survive; "Ok<TAB>OK<CR>"
                // becomes "Ok" and "OK". A line with no tab, such as a blank line, gives one part
                // and is dropped.
                var cut = line.TrimEnd('\r').Split(new[] { '\t' }, 2);
                // A repeated ID keeps its last line, since the indexer overwrites. The
                // two-character sequence backslash-n in the file becomes a real line break.
                if (cut.Length == 2 && System.Enum.TryParse(cut[0], out IDs id))
                    result[id] = new Param { id = id, text = cut[1].Replace("\\n", "\n") };
            }
            return result;
        }
    }
}
