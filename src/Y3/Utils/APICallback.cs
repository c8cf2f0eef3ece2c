/*
 * Turns API failures into urgent modal popups and moves the player back to a safe scene when
 * recovery is not possible. Error picks a handler in a fixed order: first by server error code,
 * then by a zero response code (treated as no connection), then by whether StartScene is active.
 * Timeouts, session loss, wrong device clock and damaged master data each have their own dialog.
 * ReconnectSession queues callbacks so that callers arriving close together share one session
 * request: the first caller resets the key and posts, a success sets the new key and runs the
 * queue in order, and a failure or timeout empties it. AssertToTitle and AssertToSplash also empty
 * that queue before they load a scene.
 */
using System.Collections.Generic;
using Y3.Scene;
using Y3.Entities;
using Y3.Utils;
using biscuit.Network;
using biscuit.Utils;
using TextData = Y3.Utils.TextData;

namespace Y3.Utils
{
    public static class APICallBack
    {
        public const string MSG_NetWorkError = "通信エラーが発生しました。\n電波状況の良好な場所でお試しください。";
        public const string MSG_Timeout = "ただいまサーバーが混み合ってます。\n時間をおいて再度接続してください。";
        const string MSG_TimeIsIncorrect = "端末の時間設定をご確認ください。\n正しく設定されていない場合、正常にプレイできなくなります。";
        const string MSG_MasterDataError = "保存しているデータに欠損が発生しています。\n\nお手数ですが、タイトルメニューより\n「キャッシュクリア」を行なってください。\n\n※この作業によりユーザー様の\nプレイデータが無くなることはありません。";
		const string MSG_SessionLost = "お手数ですがもう一度ログインしてください";

        public const string Title_NetWorkError = "通信エラー";
        public const string Title_Timeout = "タイムアウトが発生しました";
        const string Title_TimeIsIncorrect = "端末時間がずれています";
        public const string Title_MasterDataError = "データエラー";
		public const string Title_SessionLost = "セッションエラー";

        public const string ErrorCode_EncourageAppUpdate = "S1000";
        public const string ErrorCode_Maintenance        = "S2000";
        public const string ErrorCode_ShopBuyError       = "A2306";

		/// <summary>
		/// Each of these fields is filled the first time it is needed and then reused. Every lambda
		/// stored here uses only constants and static members, so one instance can serve every
		/// call. Lambdas that use retry, error or message are built fresh on each call instead.
		/// </summary>
		private static ModalObject.OnCloseDelegate sessionLostOnDismiss;
		private static ModalObject.OnInitDelegate timeoutOnInit;
		private static ModalObject.OnInitDelegate timeIsIncorrectOnInit;
		private static ModalObject.OnInitDelegate masterDataErrorOnInit;
		private static ModalObject.OnSuccessDelegate onEncourageAppUpdateSuccess;
		private static ModalObject.OnSuccessDelegate onMaintenanceSuccess;
		private static ModalObject.OnInitDelegate netWorkErrorOnInit;
		private static ModalObject.OnCancelDelegate netWorkErrorOnCancel;

        /// <summary>
        /// Puts the error-code label and code on one line and the message below it. For example,
        /// code A2306 with message "Sold out" gives the label, "A2306", a newline, then "Sold out".
        /// </summary>
        public static string GetErrorMessage(string errorMsg, string errorCode, string debugMsg)
        {
            var msgText   = "エラーコード:" + errorCode + "\n" + errorMsg;
            return msgText;
        }

        /// <summary>
        /// The OK button runs retry when one is given. The cached close handler returns to the
        /// title scene. The init lambda is built on every call because it uses this call's error.
        /// </summary>
        public static void SessionLost(biscuit.Network.APIClient.ErrorInfo error, System.Action retry = null)
        {
            var modal = new ModalObject("Layouts/Prefabs/Modal/AutoTextModal");
            var tmpModal = modal.OnInit((comp, OnSuccess, OnFailure) =>
            {
                comp["title"].FetchComponent<UnityEngine.UI.Text>().text = Title_SessionLost;
                comp["label"].FetchComponent<UnityEngine.UI.Text>().text = APICallBack.GetErrorMessage(error.errorMessage, error.errorCode, error.bodyText);
                comp["ok"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text = TextData.IDs.DoRetry.ConvertToString();
                comp["cancel"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text = TextData.IDs.Return_Splash.ConvertToString();
            })
            .OnSuccess((comp) =>
            {
                if (retry != null)
                {
                    retry();
                }
            });
            if (sessionLostOnDismiss == null)
                sessionLostOnDismiss = ()=>{
					AssertToTitle();
                };
            tmpModal.OnClose(sessionLostOnDismiss)
            .OnSetModalMode(ModalObject.ModalMode.NORMAL)
            .SetPriority(ModalObject.ModalPriority.URGENT)
            .PushPopup();
        }

		/// <summary>
		/// On StartScene there is no earlier screen to retry from, so the only way out offered is
		/// back to the splash scene.
		/// </summary>
		public static void Timeout(System.Action retry = null)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "App/Scenes/StartScene")
			{
				ShowAssertToSplashDialog(Title_Timeout, MSG_Timeout);
				return;
			}

            // Cancel is hidden, so closing the dialog is the only action, and it runs retry when
            // one is given.
            var modal = new ModalObject("Layouts/Prefabs/Modal/AutoTextModal");
			if (timeoutOnInit == null)
				timeoutOnInit = (comp, OnSuccess, OnFailure) =>
				{
					comp["title"].FetchComponent<UnityEngine.UI.Text>().text = Title_Timeout;
					comp["label"].FetchComponent<UnityEngine.UI.Text>().text = MSG_Timeout;
					comp["cancel"].FetchComponent<UnityEngine.UI.Button>().gameObject.SetActive(false);
				};
		    modal.OnInit(timeoutOnInit).OnClose(() =>  {
				if (retry != null)
					retry();
		    })
		    .SetPriority(ModalObject.ModalPriority.URGENT)
			.PushPopup();
		}

		/// <summary>
		/// Shows the message only and registers no handler. ReconnectSession calls this and then
		/// goes on to set the key and run its callbacks anyway.
		/// </summary>
		public static void TimeIsIncorrect()
		{
            var modal = new ModalObject("Layouts/Prefabs/Modal/AutoTextModal");
			if (timeIsIncorrectOnInit == null)
				timeIsIncorrectOnInit = (comp, OnSuccess, OnFailure) =>
				{
					comp["title"].FetchComponent<UnityEngine.UI.Text>().text = Title_TimeIsIncorrect;
					comp["label"].FetchComponent<UnityEngine.UI.Text>().text = MSG_TimeIsIncorrect;
					comp["cancel"].FetchComponent<UnityEngine.UI.Button>().gameObject.SetActive(false);
				};
			// メッセージ表示のみ
		    modal.OnInit(timeIsIncorrectOnInit)
				.SetPriority(ModalObject.ModalPriority.URGENT)
				.ShowPopup();
		}

        /// <summary>
        /// OK is hidden, so the only way out is cancel, which goes to the splash scene.
        /// </summary>
        public static void MasterDataError()
        {
            var modal = new ModalObject("Layouts/Prefabs/Modal/AutoTextModal");
            if (masterDataErrorOnInit == null)
                masterDataErrorOnInit = (comp, OnSuccess, OnFailure) =>
                {
                    comp["title"].FetchComponent<UnityEngine.UI.Text>().text = Title_MasterDataError;
                    comp["label"].FetchComponent<UnityEngine.UI.Text>().text = MSG_MasterDataError;
                    comp["ok"].FetchComponent<UnityEngine.UI.Button>().gameObject.SetActive(false);
                    comp["cancel"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text = TextData.IDs.Return_Splash.ConvertToString();
                };
            modal.OnInit(masterDataErrorOnInit)
                .OnCancel(AssertToSplash)
                .SetPriority(ModalObject.ModalPriority.URGENT)
                .ShowPopup();
        }

        /// <summary>
        /// Known server codes are checked first, so S1000 or S2000 win even when responseCode is 0.
        /// An empty or whitespace code skips straight to the response-code check.
        /// </summary>
        public static void Error(biscuit.Network.APIClient.ErrorInfo error)
        {
            if (!error.errorCode.IsNullEmptyOrWhiteSpace()) {
                switch (error.errorCode)
                {
                    case ErrorCode_EncourageAppUpdate:
                        EncourageAppUpdate();
                        return;
                    case ErrorCode_Maintenance:
                        ShowMaintenancePopup(error.errorMessage);
                        return;
                }
            }

            // A response code of 0 means no HTTP reply came back. For example, an empty code with
            // responseCode 0 goes to NoNetworkError.
            if (error.responseCode == 0)
            {
                NoNetworkError();
                return;
            }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "App/Scenes/StartScene")
            {
                // The formatted debug text is passed as the third argument, but the shown body
                // comes only from errorMessage and errorCode.
                ShowAssertToSplashDialog(Title_NetWorkError, GetErrorMessage(error.errorMessage, error.errorCode, string.Format("エラーを受け取りました\n code:{0}\n status:{1}\n body{2}", error.errorCode, error.responseCode, error.errorMessage)));
                return;
            }

            var Msg = GetErrorMessage(error.errorMessage, error.errorCode, string.Format("エラーを受け取りました\n code:{0}\n status:{1}\n body{2}", error.errorCode, error.responseCode, error.errorMessage));
            // General case: a network-error popup whose buttons read OK and return to title, with
            // AssertToTitle passed as a handler.
            ModalObject
                .Popup("Layouts/Prefabs/Modal/AutoTextModal", Title_NetWorkError, Msg, TextData.IDs.Ok.ConvertToString(), TextData.IDs.Return_Title.ConvertToString(), null, AssertToTitle)
                .SetPriority(ModalObject.ModalPriority.URGENT);
        }

        /// <summary>
        /// The reconnect queue is emptied first, so callbacks from the scene being left cannot run
        /// after a later reconnect. Killing the scenes and clearing the history before the
        /// single-scene load leaves StartScene as the only scene.
        /// </summary>
        public static void AssertToTitle()
        {
            reconnectSessionQueue.Clear();
            Y3.Scene.SceneTransfer.KillAll();
            SceneTransfer.History.Clear();
            SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
        }
        /// <summary>
        /// Same teardown as AssertToTitle, but it ends on SplashScene.
        /// </summary>
        public static void AssertToSplash()
        {
            reconnectSessionQueue.Clear();
            Y3.Scene.SceneTransfer.KillAll();
            SceneTransfer.History.Clear();
            SceneTransfer.LoadSceneSingle("App/Scenes/SplashScene");
        }

        private static void OpenStorePage()
        {
            // Builds a market: URI from the app's bundle identifier.
            UnityEngine.Application.OpenURL($"market://details?id={UnityEngine.Application.bundleIdentifier}");
        }

        /// <summary>
        /// The success handler is cached because opening the store page needs no state from the
        /// call.
        /// </summary>
        public static void EncourageAppUpdate()
        {
            var modal = new ModalObject("Layouts/Prefabs/Modal/AppVersionUpDialog");
            modal.OnSuccess(onEncourageAppUpdateSuccess ?? (onEncourageAppUpdateSuccess = _ =>  { OpenStorePage(); }))
                .SetPriority(ModalObject.ModalPriority.URGENT)
                .ShowPopup();
        }

        /// <summary>
        /// OK is hidden, so cancel, which goes to the splash scene, is the only way out.
        /// </summary>
        private static void ShowAssertToSplashDialog(string titile, string message)
        {
            var modal = new ModalObject("Layouts/Prefabs/Modal/AutoTextModal");
            modal.OnInit((comp, OnSuccess, OnFailure) =>
            {
                comp["title"].FetchComponent<UnityEngine.UI.Text>().text = titile;
                comp["label"].FetchComponent<UnityEngine.UI.Text>().text = message;
                comp["cancel"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text = TextData.IDs.Return_Splash.ConvertToString();
                comp["ok"].FetchComponent<UnityEngine.UI.Button>().gameObject.SetActive(false);
            })
                .OnCancel(AssertToSplash)
                .SetPriority(ModalObject.ModalPriority.URGENT)
                .ShowPopup();
        }

        /// <summary>
        /// The init lambda uses message, so it is built on each call. The cached success handler
        /// reloads StartScene.
        /// </summary>
        private static void ShowMaintenancePopup(string message)
        {
            var modal = new ModalObject("Layouts/Prefabs/Modal/MaintenanceDialog");
            modal
                .OnInit((component, OnSuccess, OnFailure) =>
                {
                    var dialog = component["base"].FetchComponent<MaintenanceDialog>();
                    dialog.Setup(message);
                })
                .OnSuccess(onMaintenanceSuccess ?? (onMaintenanceSuccess = comp => { SceneTransfer.LoadSceneSingle("App/Scenes/StartScene"); }))
                .SetPriority(ModalObject.ModalPriority.URGENT)
                .ShowPopup();
        }

        /// <summary>
        /// Off StartScene, cancel loads StartScene directly. Unlike AssertToTitle, it does not
        /// empty the reconnect queue or clear scene history.
        /// </summary>
        private static void NoNetworkError()
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "App/Scenes/StartScene")
            {
                ShowAssertToSplashDialog(Title_NetWorkError, MSG_NetWorkError);
                return;
            }

            var modal = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxCancel");
            modal.OnInit(netWorkErrorOnInit ?? (netWorkErrorOnInit = (component, OnSuccess, OnFailure) =>
                {
                    component["title"].FetchComponent<UnityEngine.UI.Text>().text = Title_NetWorkError;
                    component["label"].FetchComponent<UnityEngine.UI.Text>().text = MSG_NetWorkError;
                    component["cancel"].FetchComponent<UnityEngine.UI.Button>().GetComponentInChildren<UnityEngine.UI.Text>().text = TextData.IDs.Return_Title.ConvertToString();
                }))
                .SetDontDissmissOnTap(true)
                .OnCancel(netWorkErrorOnCancel ?? (netWorkErrorOnCancel = () => { SceneTransfer.LoadSceneSingle("App/Scenes/StartScene"); }))
                .SetPriority(ModalObject.ModalPriority.URGENT)
                .ShowPopup();
        }

        /// <summary>
        /// A non-empty queue means a session request is in flight. Its first entry is the callback
        /// of the caller that started that request.
        /// </summary>
        static Queue<System.Action> reconnectSessionQueue = new Queue<System.Action>();
        private static System.Action<SessionsEntity> epReconnect;
        public static void ReconnectSession(System.Action callback)
        {
            reconnectSessionQueue.Enqueue(callback);

            // Example: caller A enqueues, the count is 1, and the request is posted. Caller B
            // enqueues before the reply, the count becomes 2, and B returns here. On success A
            // runs, then B.
            if (reconnectSessionQueue.Count > 1)
            {
                UnityEngine.Debug.LogFormat("Enqueue ReconnectSession");
                return;
            }

            UnityEngine.Debug.LogFormat("Y3GK.Instance.ResetKey()");
            // The old key is reset before the request, and the success handler sets the new one.
            Y3GK.Instance.ResetKey();

            var request = new SessionsEntity.Reqeust()
            {
                uuid = Singleton<Y3.LocalData.UserGameData>.Instance.UUID,
            };
            // The success handler is cached because it uses only statics. The error and timeout
            // lambdas use this call's callback, so they are rebuilt each time.
            SessionsEntity.Post(request, epReconnect ?? (epReconnect = obj =>
            {
                // A wrong clock only brings up a warning. The key is still set and the queued
                // callbacks still run.
                if (!TimeUtil.CheckTimeCorrect(obj.unixtime))
                {
                    APICallBack.TimeIsIncorrect();
                }
                UnityEngine.Debug.LogFormat("SetKey");
                Y3GK.Instance.SetKey(obj.gk_key);
                while (reconnectSessionQueue.Count > 0)
                {
                    var cb = reconnectSessionQueue.Dequeue();
                    if (cb != null)
                        cb();
                }
            }),
            e =>
            {
                // Any waiting callbacks are dropped, so only the callback of the caller that
                // started this request is offered as the retry.
                reconnectSessionQueue.Clear();
                // チュートリアル最初のログインフェイズでエラーが起きたら直接タイトルに戻る
                if (Y3.Tutorial.TutorialRootController.Tutee)
                {
                    APICallBack.AssertToTitle();
                    return;
                }
                APICallBack.SessionLost(e, callback);
            },
            t =>
            {
                // Handled the same way as an error, except that the retry is offered through the
                // Timeout dialog.
                reconnectSessionQueue.Clear();
                // チュートリアル最初のログインフェイズでエラーが起きたら直接タイトルに戻る
                if (Y3.Tutorial.TutorialRootController.Tutee)
                {
                    APICallBack.AssertToTitle();
                    return;
                }
                APICallBack.Timeout(callback);
            }
           );
        }
    }
}
