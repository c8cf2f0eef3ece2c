using UnityEngine;
using Y3.Download;

/// <summary>
/// Tells the download screen what to fetch and which scene to move to before and after.
/// </summary>
public class DownloadSetting
{
	/// <summary>
	/// ダウンロード対象のリソース種類
	/// NONEの場合、全ての%リソースダウンロード
	/// それ以外なら、種類指定で個別ダウンロード
	/// </summary>
	public ResourceType ResourceType {
		get;
		set;
	}

	/// <summary>
	/// ダウンロード終了後、遷移する次のシーン名
	/// </summary>
	public string NextScene {
		get;
		set;
	}

	/// <summary>
	/// ダウンロード終了後、遷移元のシーン名をそのまま設定
	/// </summary>
	public string PrevScene {
		get;
		set;
	}

	/// <summary>
	/// scenario id
	/// </summary>
	public string ScenarioID {
		get;
		set;
	}

	public void PrintSetting()
	{
	}
}
