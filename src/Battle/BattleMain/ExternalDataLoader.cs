/*
 * Loads battle data from text: wave timelines and enemy rows from CSV, and dummy quest entities
 * from JSON. When ServerTestNumber is set, CSV is first fetched over HTTP with a short timeout,
 * and the bundled resource is used if that fails; otherwise the resource is read directly. Both
 * sources give a TextReader that the parsers walk line by line, skipping blank lines and lines
 * whose first cell starts with '#'.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System.Diagnostics;
using System;
using Y3.Entities;

namespace Battle.BattleMain
{
    public class ExternalDataLoader
    {
        // サーバー渡しのCSVデータ取得先
        static readonly string csvURL = "https://s3-ap-northeast-1.amazonaws.com/questdata.example/quests/";

        /// <summary>
        /// Selects the source: null or empty means bundled resources; any other value is inserted
        /// into the wave timeline URL path.
        /// </summary>
        public static string ServerTestNumber { get; set; }

        /// <summary>
        /// Waveタイムラインの取得
        /// </summary>
        /// <returns></returns>
        public static List<List<WaveEvent>> GetWaveTimeline()
        {
            var list = new List<List<WaveEvent>>();

            TextReader textReader = null;
            // CSVからの読み込み
            if (string.IsNullOrEmpty(ServerTestNumber))
            {
                textReader = GetTextReader("ExternalData/wave_timeline");

            }
            // サーバーからの読み込み
            else
            {
                textReader = GetTextReaderFromServer(string.Format(csvURL + "{0}/wave_timeline.csv", ServerTestNumber));

                // A null reader means a timeout or request error, so the bundled file is used
                // instead.
                if (textReader == null)
                {
                    textReader = GetTextReader("ExternalData/wave_timeline");
                }
            }

            string line;
            // Lines before the first StartWave are ignored. Once LoadWave is called it reads the
            // rest of the reader, so this loop ends right after it returns.
            while ((line = textReader.ReadLine()) != null)
            {
                var s = line.Split(',');
                if (!IsValidLine(s[0]))
                {
                    continue;
                }

                if (s[0] == "StartWave")
                {
                    LoadWave(textReader, list);
                }
            }

            return list;
        }

        public static List<WaveBossEvent> GetBossWave()
        {
            var list = new List<WaveBossEvent>();
            return null;
        }

        /// <summary>
        /// Collects one wave's events until the next StartWave, adds that wave, then recurses for
        /// the next one; end of input adds the last wave. For StartWave, a, b, StartWave, c the
        /// timeline becomes [[a, b], [c]], and two StartWave lines in a row give an empty wave.
        /// </summary>
        static void LoadWave(TextReader textReader, List<List<WaveEvent>> timeline)
        {
            var currentWave = new List<WaveEvent>();

            string line;
            while ((line = textReader.ReadLine()) != null)
            {
                var s = line.Split(',');
                if (!IsValidLine(s[0]))
                {
                    continue;
                }

                if (s[0] == "StartWave")
                {
                    timeline.Add(currentWave);
                    LoadWave(textReader, timeline);
                    return;
                }

                // Each valid line adds one event to the current wave.
                var waveEvent = new WaveEvent();
                currentWave.Add(waveEvent);
            }
            timeline.Add(currentWave);
        }

        /// <summary>
        /// エネミーData取得
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int,EnemyCharaInfo> GetEnemyCharInfos()
        {
            var dic = new Dictionary<int, EnemyCharaInfo>();

            TextReader textReader = null;
            // CSVからの読み込み
            if (string.IsNullOrEmpty(ServerTestNumber))
            {
                textReader = GetTextReader("ExternalData/enemy");

            }
            // サーバーからの読み込み
            else
            {
                // The enemy CSV URL does not include ServerTestNumber, unlike the wave timeline
                // URL.
                textReader = GetTextReaderFromServer(csvURL + "enemy.csv");
                if (textReader == null)
                {
                    textReader = GetTextReader("ExternalData/enemy");
                }
            }

            string line;
            while ((line = textReader.ReadLine()) != null)
            {
                var s = line.Split(',');
                if (string.IsNullOrEmpty(s[0]) || s[0].Substring(0, 1) == "#")
                {
                    continue;
                }
                var info = new EnemyCharaInfo();
                float res;
                //フィールド表示要請
                if (float.TryParse(s[31], out res))
                {
                    info.footing_point = res;
                }
                else
                {
                    info.footing_point = 10f;
                }

                // The key comes from int.Parse of the first cell, which throws on a non-integer; a
                // repeated id overwrites the earlier row.
                dic[int.Parse(s[0])] = info;
            }

            return dic;
        }

        /// <summary>
        /// Reads the resource as a TextAsset and decodes its bytes as UTF-8 into an in-memory
        /// reader.
        /// </summary>
        static TextReader GetTextReader(string path)
        {
            TextReader tr = new StringReader(Encoding.UTF8.GetString((ResourceController.ResourcesLoad(path) as TextAsset).bytes));
            return tr;
        }

        static TextReader GetTextReaderFromServer(string url)
        {
            //AmazonS3のUrlとWWWインスタン利用してtxtファイルを取得して、Streamに変換改行区切りで文字列変数に代入する
            var www = new WWW(url);
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Polls the request in a loop on the calling thread and gives up with null after more
            // than five seconds.
            while (!www.isDone)
            {
                if (sw.Elapsed.Seconds > 5)
                {
                    return null; //通信中のまま５秒経過
                }
            }
            // Only a request with no error text returns a reader; any error returns null so
            // callers fall back to resources.
            if (string.IsNullOrEmpty(www.error))//Errorではなかった
            {
                TextReader tr = new StringReader(Encoding.UTF8.GetString(www.bytes));
                return tr;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false for a null or empty first cell, or for one starting with '#', which marks
        /// a comment line.
        /// </summary>
        static bool IsValidLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            if (line.Substring(0, 1) == "#")
            {
                return false;
            }
            return true;
        }

        #region Dummy
        /// <summary>
        /// Deserializes the bundled quest JSON resource into a QuestTransactionUpdateEntity with
        /// LitJson.
        /// </summary>
        public static QuestTransactionUpdateEntity GetDummyBattlePrepareEntity()
        {
            var path = "ExternalData/quest";
            var json = Encoding.UTF8.GetString((ResourceController.ResourcesLoad(path) as TextAsset).bytes);
            return LitJson.JsonMapper.ToObject<QuestTransactionUpdateEntity>(json);
        }
        public static QuestTransactionResultEntity GetDummyBattleResultEntity()
        {
            var path = "ExternalData/quest_battle_result";
            var json = Encoding.UTF8.GetString((ResourceController.ResourcesLoad(path) as TextAsset).bytes);
            return LitJson.JsonMapper.ToObject<QuestTransactionResultEntity>(json);
        }
        #endregion
    }
}
