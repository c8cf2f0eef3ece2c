/*
 * Picks and plays game voices, BGM and SEs by building cue sheet names from card and character
 * master data, then sends playback through Conductor. PlayVoice is the common path: it registers
 * the cue sheet and records it in a list that CleanCueSheet later empties. It also publishes the
 * slot index through an observable when the voice ends. Random voice choice avoids repeating the
 * previous voice, which is tracked in one static field shared by all cards. Other methods add or
 * remove fixed groups of cue sheets by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using DRAVILOR.Sound;


namespace Y3.Sound
{
	/// <summary>
	/// サウンド周りのユーティリティ
	/// </summary>
	public static class SoundUtil
	{
	    /// <summary>
	    /// Sheets registered by PlayVoice, without duplicates; CleanCueSheet removes each one and
	    /// empties the list.
	    /// </summary>
	    private static List<string> UsedCueSheet = new List<string>();
		
		// キューシート名
		private const string QUE_SHEET_CARD = "card_{0:000000}.acb";
		/// <summary>
		/// Sheet names include the .acb extension: character id 5 gives "character_05.acb", and
		/// QUE_SHEET_CARD with 1234 gives "card_001234.acb".
		/// </summary>
		private const string QUE_SHEET_CARACTER = "character_{0:00}.acb";
		private const string SOUND_DIR = "snd/";
		
		/// <summary>
		/// Last voice picked by PlayRandomVoice, shared across all cards.
		/// </summary>
		private static string previousVoice;
        private static Func<CriAtomEx.CueInfo, bool> btt;

        /// <summary>
        /// Emits the slot index when a voice started by PlayVoice reaches its end.
        /// </summary>
        private static UniRx.Subject<int> onPlayVoiceObserver = new UniRx.Subject<int>();

        public static string GetAccessoryEnhacementVoice(long id)
        {
            // The id is padded to two digits and appended to the SEList prefix: 3 appends "03",
            // and 123 stays "123".
            return SEList.accessory_powerup + id.ToString("d2");
        }

        public static void PlayShopThanksRandom()
        {
            // Random.Range with ints excludes the upper bound, so any one of the three ids can be
            // chosen.
            int[] id = { 15, 18, 19 };
            Conductor.PlayVOICE(SEList.buy_shop + id[UnityEngine.Random.Range(0, id.Length)], null);
        }

        public static void PlayChapterSelectVoice(long chapterId)
        {
            string[] voice = new string[] { };

            // Chapters 1 to 5 each have a pool, and any other id plays the common button SE
            // instead of a voice. No cue sheet is added here.
            switch (chapterId)
            {
                case 1:
                    voice = new string[] { "yy_01_1346", "mt_02_1200", "fi_03_1207", "ii_04_0819", "km_05_1060", "sn_15_0384", "sw_06_0788", "gm_07_0754", "sn_08_0604", "wn_09_0991", "td_10_0706", "ai_11_0620", 
                        "ck_12_0578", "yt_13_0465", "hu_18_0865", "us_14_0615", "mf_19_0428", "sa_16_0165", "nk_17_0157"};
                    break;
                case 2:
                    voice = new string[] { "yy_01_1345", "mt_02_1199", "fi_03_1206", "ii_04_0818", "km_05_1059", "sn_15_0383" };
                    break;
                case 3:
                    voice = new string[] { "sw_06_0787", "gm_07_0753", "sn_08_0603" };
                    break;
                case 4:
                    voice = new string[] { "wn_09_0990", "td_10_0705", "ai_11_0619", "ck_12_0577", "yt_13_0464", "hu_18_0864" };
                    break;
                case 5:
                    voice = new string[] { "us_14_0614", "mf_19_0427" };
                    break;
                default:
                    Conductor.PlaySE(SEList.system_se_common_button);
                    return;
            }

            //ランダムでひとつ選択
            Conductor.PlayVOICE(voice[UnityEngine.Random.Range(0, voice.Length)]);
        }




        public static IObservable<int> AsPlayVoiceObserver()
        {
            return onPlayVoiceObserver.AsObservable();
        }



		/// <summary>
		/// カード詳細での休憩所でのボイズ再生
		/// </summary>
		/// <param name="master_card_id">Card master identifier.</param>
		/// <param name="evolved">If set to <c>true</c> evolved.</param>
		public static int PlayCardDetailVoice(long master_card_id, bool evolved)
		{
		    return PlayRandomVoice(master_card_id, evolved, false);
		}
		
		/// <summary>
		/// 政策会議室ボイズ再生
		/// </summary>
		/// <param name="master_card_id">Card master identifier.</param>
		public static int PlayHomeVoice(long master_card_id)
		{
		    var card = Y3.Data.MasterDataStore.GetCardData(master_card_id);
		    // Evolved means evolution_level above 0.
		    bool evolved = card.evolution_level > 0;
		    
		    return PlayRandomVoice(master_card_id, evolved, true);
		}
		
		private static int PlayRandomVoice(long master_card_id, bool evolved, bool isHome)
		{
			Data.MasterCardData card = Data.MasterDataStore.GetCardData(master_card_id);
			Data.MasterCharacterData character_card = Data.MasterDataStore.GetCharacterCardData(card.character_id);
			
			string voice = string.Empty;
			string queSheetName = string.Empty;
			List<string> voices;
			
			// Rarity 200 uses the character's voices and sheet. Other cards played at home pick
			// the character sheet half the time, and otherwise use the card's voices from the
			// sheet of base_card_id.
			if (card.rarity == 200) {
				//キャラボイズ
				voices = character_card.GetHomeVoice(evolved);
				queSheetName = string.Format(QUE_SHEET_CARACTER, card.character_id);
				
			} else {
				if (isHome && UnityEngine.Random.value > 0.5f) {
					voices = character_card.GetHomeVoice(evolved);
					queSheetName = string.Format(QUE_SHEET_CARACTER, card.character_id);
					
				} else {
					voices = card.GetHomeVoice();
					
					Y3.Data.MasterCardData data = Y3.Data.MasterDataStore.GetCardData(master_card_id);
					if (data != null) {
						queSheetName = string.Format(QUE_SHEET_CARD, data.base_card_id);
					}
				}
			}
			voice = GetRandam(voices);
			// Picks again among the other voices when the pick repeats the previous one, e.g. [a,
			// b, c] with previous b and pick b draws again from [a, c]. An empty list gives null,
			// which PlayVoice rejects with -1.
			if (voices.Count > 1 && previousVoice == voice) {
				voice = GetRandam(voices.Where(i => i != voice).ToList());
			}
			previousVoice = voice;
			
			return PlayVoice(voice, queSheetName);
		}
		/// <summary>
		/// カード入手ボイス再生
		/// </summary>
		/// <param name="master_card_id">Card master identifier.</param>
		public static int PlayGetVoice(long master_card_id)
		{
			Data.MasterCardData card = Data.MasterDataStore.GetCardData(master_card_id);
			string voice = card.get_voice;
			string queSheetName = string.Empty;
			
			if (card.rarity == 200) {
				//キャラボイズ
				queSheetName = string.Format(QUE_SHEET_CARACTER, card.character_id);
				
			} else {
				// Other cards use the sheet of master_card_id itself, not base_card_id.
				queSheetName = string.Format(QUE_SHEET_CARD, master_card_id);
			}
			
			return PlayVoice(voice, queSheetName);
		}
		
		/// <summary>
		/// ボイスを再生する
		/// </summary>
		/// <param name="voiceName">Voice name.</param>
		public static int PlayVoice(string voiceName, string queSheetName)
		{
			// Returns -1 without playing when either name is empty, the same value as a failed
			// play.
			if (string.IsNullOrEmpty(voiceName) || string.IsNullOrEmpty(queSheetName))
			{
				return -1;
			}
			// AddCueSheet skips sheets that are already registered, so calling it for every voice
			// is cheap; no awb file is given.
			Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + queSheetName), null, queSheetName);
		    
		    if (!UsedCueSheet.Contains(queSheetName))
		    {
		        UsedCueSheet.Add(queSheetName);
		    }
			// The callback captures playIndex itself and fires later from Conductor's per-frame
			// Update, after the assignment below, so observers get the slot index that was
			// actually used.
			int playIndex = -1;
			// ボイス再生
			playIndex = Conductor.PlayVOICE(voiceName, (_)=>{ onPlayVoiceObserver.OnNext(playIndex); });
			return playIndex;
		}
		
		/// <summary>
		/// ボイスを停止
		/// </summary>
		public static void StopVOICE(int index)
		{
			// Negative indexes, such as -1 from a failed play, are ignored.
			if (index > -1)
			{
				Conductor.StopVOICE(index);
			}
		}
		
		public static string GetRandam(List<string> home_voice)
		{
			// An empty list gives null.
			if (home_voice.Count <= 0)
			{
				return null;
			}
			// The upper bound is exclusive, so every entry can be chosen.
			return home_voice[UnityEngine.Random.Range(0, home_voice.Count)];
		}
		
		private static void Dump(string queSheetName)
		{
			var acb = CriAtom.GetAcb(queSheetName);
			var info = acb.GetCueInfoList();
            // The logging predicate always returns true, so All visits and logs every cue name; it
            // is created once and cached in btt.
            if (btt == null)
            {
                btt = new Func<CriAtomEx.CueInfo, bool>((i) =>
                {
                    UnityEngine.Debug.Log(i.name);
                    return true;
                });
            }
			var ret = info.All(btt);
		}
		
		/// <summary>
		/// ホームBGMを再生
		/// </summary>
		public static void PlayHomeBGM() {
			Conductor.PlayBGM("bgm_home");
		}

        /// <summary>
        /// 各ボイス用のキューシートを追加
        /// </summary>
        public static void AddDlSystemVoiceCueSheet()
        {
            // Registers dl_system_voice_01 to dl_system_voice_19, each without an awb file.
            for (int i = 1; i <= 19; i++)
            {
                string sheetName = string.Format("dl_system_voice_{0:00}", i);
                Y3.Sound.Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + sheetName + ".acb"),
                   null, sheetName);
            }
	     }

        /// <summary>
        /// 各ボイス用のキューシートを削除
        /// </summary>
        public static void RemoveSystemVoiceCueSheet()
        {
            for (int i = 1; i <= 19; i++)
            {
                string sheetName = string.Format("dl_system_voice_{0:00}", i);
                Y3.Sound.Conductor.RemoveCueSheet(sheetName);
		        // Also removes character_01.acb to character_19.acb, the sheet names PlayVoice
		        // registers for character voices.
		        sheetName = string.Format(QUE_SHEET_CARACTER, i);
				Y3.Sound.Conductor.RemoveCueSheet(sheetName);
            }
        }
		
        /// <summary>
        /// 共通キューシートを追加
        /// </summary>
        public static void AddCommonCueSheet()
		{
            // Only common_bgm and jingle are given awb files.
            Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "common_bgm.acb"),
                Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "common_bgm.awb"), "common_bgm");
            Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "system_voice.acb"),
               null, "system_voice");
            Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "system_se.acb"),
               null, "system_se");
            Conductor.AddCueSheet(Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "jingle.acb"),
                Utils.PathUtil.ToPersistentDataPathDirectoryPath(SOUND_DIR + "jingle.awb"), "jingle");
        }

        public static void PlayEvolutionVoice(long cardMasterId)
        {
            var card = Y3.Data.MasterDataStore.GetCardData(cardMasterId);
            string cueSheetName = string.Format(QUE_SHEET_CARD, card.id);

            // N cards play a home voice, R cards the character's a_word_voice_id, SR cards
            // home_voice_03 from the base card sheet and SSR cards home_voice_01; other rarities
            // play nothing.
            switch ((Data.CardRarity)card.rarity)
            {
                case Data.CardRarity.N:
                    PlayHomeVoice(cardMasterId);
                    break;

                case Data.CardRarity.R:
                    var character = Data.MasterDataStore.GetCharacterCardData(card.character_id);
                    cueSheetName = string.Format(QUE_SHEET_CARACTER, card.character_id);
                    PlayVoice(character.a_word_voice_id, cueSheetName);
                    break;

                case Data.CardRarity.SR:
                    cueSheetName = string.Format(QUE_SHEET_CARD, card.base_card_id);
                    PlayVoice(card.home_voice_03, cueSheetName);
                    break;

                case Data.CardRarity.SSR:
                    //親カードのInevorationVoiceを再生する
                    var base_id = card.id % 10;

                    if (base_id > 1)
                    {
                        base_id = 1;
                        long upId = card.id / 10 * 10 + base_id;
                        cueSheetName = string.Format(QUE_SHEET_CARD, upId);
                    }

                    PlayVoice(card.home_voice_01, cueSheetName);
                    break;
            }
        }

        public static void CleanCueSheet()
        {
            // Removes each recorded sheet, then clears the list so later voices register theirs
            // again.
            for (int i = 0; i < UsedCueSheet.Count; i++)
            {
                Conductor.RemoveCueSheet(UsedCueSheet[i]);
            }
            UsedCueSheet.Clear();
        }
    }
}
