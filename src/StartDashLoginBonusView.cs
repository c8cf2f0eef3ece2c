/*
 * Start-dash login bonus view. It sets the title from the login data, shows a lower row layout
 * when there are more than five reward items, and then hands off to the base setup.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Utils;

/// <summary>
/// スタートダッシュログイン画面
/// </summary>
public class StartDashLoginBonusView : LoginBonusView
{
	/// <summary>タイトルテキスト</summary>
	[SerializeField]
	private Text title;

    /// <summary>報酬箱を5個以上にした場合の下段のリストのためのレイアウトオブジェクト</summary>
	[SerializeField]
	private GameObject lowerLayout;

	/// <summary>
	/// データのセットアップ
	/// </summary>
	/// <param name="logindata">Logindata.</param>
	/// <param name="slotPrefab">Slot prefab.</param>
	public override void SetupData(LoginBonusData logindata, LoginBonusSlot slotPrefab)
	{
		this.title.text = logindata.name;

        // 報酬帯が５つを超過した場合にレイアウトを切り替える
		var slots = logindata.items.Length;
		// Six items turn the lower row on, and five or fewer turn it off. This is decided before
		// the base setup runs.
		this.lowerLayout.SetActive(slots > 5);

		base.SetupData(logindata, slotPrefab);
	}
	
}
