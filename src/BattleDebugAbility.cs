/*
 * Holds serialized dropdowns for pair, active skill, passive skill, front/back and level, with
 * buttons to change the active skill and add or clear passives, plus an info text and canvas
 * group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BattleDebugAbility : MonoBehaviour
{
	[SerializeField]
	private Dropdown pairSelectDropDown;

	[SerializeField]
	private Dropdown activeSelectDropDown;

	[SerializeField]
	private Dropdown passiveSelectDropDown;

	[SerializeField]
	private Dropdown frontBackSelectDropDown;

	[SerializeField]
	private Dropdown levelSelectDropDown;

	[SerializeField]
	private Button changeActive;

	[SerializeField]
	private Button addPassive;

	[SerializeField]
	private Button clearPassive;

	[SerializeField]
	private Text infoText;

	[SerializeField]
	private CanvasGroup canvasGroup;

	// 選択するIDのリストを作りC# 側で管理している
	private List<int> pairSelectIds = new List<int>();
	/// <summary>
	/// Skill IDs are held as long and pair IDs as int, matching the types of the selected-ID fields
	/// below.
	/// </summary>
	private List<long> activeSkillSelectIds = new List<long>();
	private List<long> passiveSkillSelectIds = new List<long>();

	// ドロップダウンの値
	private int selectPairId = -1;
	private long selectActiveSkillId = -1;
	private long selectPassiveSkillId = -1;
	private int selectFrontBack = -1;
	private int selectLevel = -1;
}
