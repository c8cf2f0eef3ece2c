/*
 * Marks where a login bonus slot goes and which item it shows, through the inspector-set 1-based
 * dataIndex.
 */
using UnityEngine;

/// <summary>
///     ログインボーナスの報酬一つ.
/// </summary>
public class SlotPlacement : MonoBehaviour
{
	#region property

	public int DataIndex
	{
		get
		{
			return dataIndex;
		}

		private set
		{
			dataIndex = value;
		}
	}
	#endregion

	#region SerializeField
	[SerializeField]
	private int dataIndex;
	#endregion
}
