/*
 * Runs once at app load: it turns off Unity logging, initializes the GK singleton and then
 * configures the shared APIClient. The client gets version and app-code headers, basic auth, the
 * GK crypter and finally a server endpoint. ServerConnectSetting picks the endpoint, the
 * encryption mode and the user-data directory from three parallel arrays using one index. It
 * resets the GK key when encryption is on and stores the server number in UserGameData before
 * reloading it. GK must be initialized before AppServerSetting, because its crypter is handed to
 * the client there.
 */
using UnityEngine;


using biscuit.Network;
using Y3;
using biscuit.Utils;
using Crypt = biscuit.Data.Crypt;

public class ApplicationInitialize {

	
	/// <summary>
	/// Unity calls this by itself after the first scene loads; nothing in code calls it.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	private static void Initialize(){
		UnityEngine.Debug.logger.logEnabled = false;

		//gk initialize
		SingletonMonoBehaviour<Y3GK>.Instance.Initialize();
		AppServerSetting();
	}

	private static void AppServerSetting(){
		APIClient api_client = SingletonMonoBehaviour<APIClient>.Instance;
		api_client.AddCustomHeader("X-APP-VERSION", ApplicationVersion.Number, false);
		api_client.AddCustomHeader("X-APP-CODE", "y3", false);
		api_client.BasicAuth = new APIClient.BasicAuthInfo() {
			Id = "YOUR_BASIC_AUTH_ID",
			Pass = "YOUR_BASIC_AUTH_PASSWORD"
		};
		api_client.EnableBasicAuth = true;
		api_client.SetGk(SingletonMonoBehaviour<Y3GK>.Instance.GetApiCrypter());

		ServerConnectSetting.Initial();
		Debug.Log("AppServerSetting Initialized");
	}

	public class ServerConnectSetting {
		/// <summary>
		/// api_server, user_data_dir and use_gk are read with the same index, so they must keep the
		/// same length and order.
		/// </summary>
		private static string[] api_server = new string[] {
            "http://app.gameserver.example/api/v1",
        };

		public static string[] user_data_dir = new string[] {
            "yuyuyui",
        };

		private static bool[] use_gk = new bool[] {
            true,
        };

		public static void Initial(){
			var userData = Y3.LocalData.UserGameData.Instance;
			userData.Load(true);

			ChangeConnectDistination(userData.ServerNo, false);
		}

		public static void ChangeConnectDistination(int changed_value, bool save = true) {
			// The argument is overwritten with 0, so the first entry is always used whatever
			// server number is passed or was saved.
			changed_value = 0;
			if (changed_value < api_server.Length) {
				SingletonMonoBehaviour<APIClient>.Instance.EndPoint = api_server[changed_value];
				if (use_gk[changed_value]) {
					SingletonMonoBehaviour<Y3GK>.Instance.ResetKey();
					SingletonMonoBehaviour<APIClient>.Instance.CryptType = Crypt.CRYPT_TYPE.GK;
				}
				else {
					SingletonMonoBehaviour<APIClient>.Instance.CryptType = Crypt.CRYPT_TYPE.NONE;
				}

				var userData = Y3.LocalData.UserGameData.Instance;
				userData.SetSavePathDir(user_data_dir[changed_value]);
				userData.ServerNo = changed_value;
				if (save) {
					userData.SaveSelectServer();
				}
				// Reloads so the user data comes from the directory just set.
				userData.Load(true);
			}
		}
	}
}
