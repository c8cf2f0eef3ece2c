/*
 * Read-write set of properties grouping chapter, episode, stage, battle, deck, enemy and wave
 * timeline data with an integer tree_hp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Y3.Data;

public interface ITransactionUpdate
{
	ChapterData chapter { get;	set; }
	EpisodeData episode { get; set; }
	StageData stage { get; set; }
	BattleInfo battle_info { get; set; }
	BraveSystemInfo[] brave_systems { get; set; }
	BattleDeck deck { get; set; }
	EnemyBossData boss { get; set; }
	EnemyData[] enemies { get; set; }
	int tree_hp { get; set; }
	WaveTimelinesData[] wave_timelines { get; set; }
}
