/*
 * Maps a master character row and picks which voice ids to play. GetGreetingVoiceId chooses a
 * voice from the current local hour. GetHomeVoice combines the character's own voice, that
 * greeting and, optionally, one more voice into a cached list with empty ids removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite4Unity3d;
using DRAVILOR.Data;

namespace Y3.Data
{
    [SQLRegisteryAttribute("characters.db")]
    [Table("characters")]
    public class MasterCharacterData : BaseMasterData
    {
        public string name { get; set; }
        public string cv_name { get; set; }
        public string self_voice_id { get; set; }
        public string morning_voice_id { get; set; }
        public string daytime_voice_id { get; set; }
        public string night_voice_id { get; set; }
        public string sleep_voice_id { get; set; }
        public string a_word_voice_id { get; set; }

        public override string ToString()
        {
            return string.Format("id:{0},character_name:{1},cv_name:{2}", id, name, cv_name);
        }

        /// <summary>
        /// Hours map as follows: 22 to 3 is sleep, 4 to 9 is morning, 10 to 15 is daytime and 16 to
        /// 21 is night. At 23:00 the sleep voice is returned; at 12:00 the daytime voice is
        /// returned.
        /// </summary>
        public string GetGreetingVoiceId()
        {
            var hour = DateTime.Now.Hour;
            if (hour >= 22 || hour < 4)
            {
                return sleep_voice_id;
            }

            if (4 <= hour && hour < 10)
            {
                return morning_voice_id;
            }

            if (10 <= hour && hour < 16)
            {
                return daytime_voice_id;
            }

            if (16 <= hour && hour < 22)
            {
                return night_voice_id;
            }
            return daytime_voice_id;
        }

        /// <summary>
        /// The first GetHomeVoice call fills this list, and every later call returns it unchanged.
        /// The greeting picked at that moment and the idEvolved passed then stay fixed for the life
        /// of the object.
        /// </summary>
        private List<string> home_voice;

        public List<string> GetHomeVoice(bool idEvolved = false)
        {
            if (home_voice != null)
            {
                return home_voice;
            }

            home_voice = new List<string>();

            List<string> results;
            {
                var i = new List<string> { self_voice_id, GetGreetingVoiceId() };
                results = i;
            }
            // 覚醒済みの場合は覚醒ボイスも追加する
            if (idEvolved)
            {
                var info = results;
                info.Add(a_word_voice_id);
            }
            home_voice =
                results.Where(i => !string.IsNullOrEmpty(i)).ToList();
            return home_voice;
        }
    }
}
