/*
 * Holds battle-wide time values as static properties: a speed factor defaulting to 1, a stop flag
 * defaulting to false, and battle and wave times that nothing here advances.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public static class GameTime
    {
        static GameTime()
        {
            GameSpeed = 1;
            IsStopped = false;
        }

        // 実時間
        public static float RealTime
        {
            get
            {
                return Time.time;
            }
        }

        // ゲーム速度
        public static float GameSpeed { get; set; }

        // 停止の有無
        public static bool IsStopped { get; set; }


        // ゲーム上の時間
        public static float BattleTime { get; set; }

        /// <summary>
        /// ウェーブ内のバトル時間
        /// </summary>
        public static float BattleWaveTime { get; set; }
        /// <summary>
        /// Has no body; calling it makes sure the static constructor has run.
        /// </summary>
        public static void Initialize() { }
    }
}
