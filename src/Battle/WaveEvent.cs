/*
 * Gives the wave timeline data type a name within the battle namespace, adding no members.
 */
using UnityEngine;
using Y3.Data;

namespace Battle{
	namespace BattleMain{
		public class WaveEvent : WaveTimelinesData{
		}
	}
}
