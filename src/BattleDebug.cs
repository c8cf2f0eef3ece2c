/*
 * Holds inspector references for a debug button panel, a skill debug object and message text.
 */
using UnityEngine;
using UnityEngine.UI;

using Battle.BattleMain;

public class BattleDebug : MonoBehaviour
{
	public Transform buttonParent;

	public Button buttonPrefab;

	public GameObject skillDebug;

	public Text debugMessage;

	Text fps;

	float nextTime = 0;

	int frameCount = 0;
}
