/*
 * Fetches the player's login bonuses from the server and opens the login bonus scene when any
 * exist. Progress posts an empty request and tracks it in the static status. The status moves to
 * Loading, then to Loaded on success or back to Idle on error or timeout.
 */
using biscuit.Network;
using biscuit.Utils;
using Y3.Data;
using Y3.Entities;
using Y3.Scene;
using Y3.Utils;
using System;
using Y3.LocalData;

[Serializable]
public class LoginBonusEntity : BaseEntity<LoginBonusEntity>
{
	#region memberVariable
	//リクエスト成功後、戻り値取得用
	public LoginBonusData[] login_bonuses = null;
	#endregion

    #region public_override
    public override string ToString()
    {
        string strData = string.Empty;
        foreach (var data in login_bonuses)
        {
            strData += data;
            strData += " \n";
        }
        return string.Format("[LoginBonusEntity] " + strData);
    }
    #endregion

	public enum Status
	{
		Idle,
		Loading,
		Loaded,
	}

	public static Status status { get; protected set; }

	static DateTime lastestTime;

	/// <summary>
	/// True more than one minute after the last Progress call; before the first call lastestTime
	/// holds DateTime.MinValue, so it is true.
	/// </summary>
	public static bool RequireCheck
	{
		get
		{
			var t = DateTime.Now - lastestTime;
			return t.TotalMinutes > 1;
		}
	}

	public static void Progress(Action OnEmptyCallback = null)
	{
		status = Status.Loading;
		lastestTime = DateTime.Now;
		Post(new Request(),
			loginBonusEntity =>
			{
                SmartBeat.SmartBeat.setUserId(Singleton<UserGameData>.Instance.UserCode);

                // A null or zero-length array counts as no bonuses: only OnEmptyCallback runs and
                // no scene is loaded.
                if (loginBonusEntity.login_bonuses == null || loginBonusEntity.login_bonuses.Length == 0)
				{
					if (OnEmptyCallback != null)
					{
						OnEmptyCallback();
					}
				}
				else
				{
					// The entity itself is handed to the scene as its load data, which the root
					// controller's OnLoaded reads.
					SceneTransfer.LoadSceneSingle ("App/Scenes/LoginBonus/LoginBonusScene", null, loginBonusEntity, false, false);
				}

				status = Status.Loaded;
			},
			(APIClient.ErrorInfo obj) =>
			{
				status = Status.Idle;
				APICallBack.Error (obj);
			},
			(Action retry) =>
			{
				status = Status.Idle;
				APICallBack.Timeout (retry);
			});
	}

	public class Request : EntityRequest
	{

	}
}
