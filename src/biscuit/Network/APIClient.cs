/*
 * Singleton HTTP client that builds JSON requests against a configurable endpoint, sends them from
 * coroutines and reports each outcome through callbacks. Post, Get, Put and Delete reset a shared
 * retry counter and start an Impl coroutine. Each Impl builds its request with CreateRequest and
 * waits in CheckTimeOut, then passes the request either to TimedOut, if CheckTimeOut gave up on
 * it, or to OnDataLoaded. OnDataLoaded stores any cookie, retries RequestTimeout responses, asks
 * ReconnectSession before retrying Unauthorized responses, and otherwise calls the success or
 * failure callback. When the crypt type is GK and a GK object is set, request bodies are encoded
 * and responses decoded with it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using biscuit.Utils;
using System.Text;
using System.Threading;
using System;

using biscuit.App;
using biscuit.Data;
using biscuit.Data.Crypt;

using LitJson;


namespace biscuit.Network
{
	public class APIClient : SingletonMonoBehaviour<APIClient>
	{
		/// <summary>
		/// Joined as "Id:Pass", UTF-8 Base64-encoded and sent as a Basic Authorization header, but
		/// only while EnableBasicAuth is true.
		/// </summary>
		public struct BasicAuthInfo
		{
			public string Id;
			public string Pass;

			public BasicAuthInfo( string i, string p )
			{
				Id = i;
				Pass = p;
			}
		}

		/// <summary>
		/// Failure details handed to failedCallback; the constructor tries to read the body as JSON
		/// shaped like {"error":{"code","message","status"}}.
		/// </summary>
		public struct ErrorInfo
		{
			public long responseCode;
			public string bodyText;
			public string errorCode;
			public string errorMessage;

			public ErrorInfo( long code, string body )
			{
				Debug.Log( "error status:" + code +  " body:"+ body );
				ErrorResponse res = null;

				// If parsing throws, the warning is logged and res stays null, so both error
				// fields become empty strings.
				try
				{
					res = JsonMapper.ToObject<ErrorResponse>( body );
				}catch( Exception e)
				{
					Debug.LogWarningFormat( "<ApiErrorCallback>{0}", e );
				}

				// Negative codes are clamped, so -1 is stored as 0.
				responseCode = Math.Max( code, 0 );
				bodyText = body;

				if( res == null || res.error == null )
				{
					errorCode = string.Empty;
					errorMessage = string.Empty;
				}else
				{
					errorCode = res.error.code;
					errorMessage = res.error.message;
				}

			}

			private class ErrorResponse
			{
				public ErrorBody error;
			}

			private class ErrorBody
			{
				public string code;
				public string message;
				public int status;
			}
		}

		private bool _enableBasicAuth = false;
		private bool _useEndPoint = true;
		/// <summary>
		/// Seconds CheckTimeOut waits for one attempt before giving up on it.
		/// </summary>
		private int timeoutSec = DEFAULT_TIMEOUT_SEC;
		private string _endPoint = "http://localhost:8080/";
		/// <summary>
		/// Last non-empty Set-Cookie value, sent back on every request; while it is empty a fixed
		/// cookie is sent instead.
		/// </summary>
		private string _cookie = string.Empty;

		/// <summary>
		/// One counter shared by every request in flight. Each public verb call resets it, and
		/// CanRetry increments it; retries started by the retry closures do not reset it.
		/// </summary>
		private int timeouRetrytCount = 0;

		/// <summary>
		/// Sent on every request. CreateRequest also stores the platform and device entries here.
		/// </summary>
		private Dictionary<string, string> _customHeader = new Dictionary<string, string>();

		// Requests disposed by CheckTimeOut; the value tells whether a retry or timeout callback took them.
		private Dictionary<UnityWebRequest, bool> _timedOutRequests = new Dictionary<UnityWebRequest, bool>();

		private BasicAuthInfo _basicAuthInfo;

		/// <summary>
		/// Encodes request bodies and decodes responses when crypt is GK. OnFinalize disposes it.
		/// </summary>
		private GK gk = null;

		private CRYPT_TYPE crypt;

		/// <summary>
		/// With a limit of 2, CanRetry returns true on the first and second failures (count 1 and
		/// 2) and false on the third, so one call makes at most three attempts.
		/// </summary>
		const int DEFAULT_TIMEOUT_RETRY_LIMIT = 2;
		const int DEFAULT_TIMEOUT_SEC = 20;

		/// <summary>
		/// Called on an Unauthorized response with a continuation that reruns the request. The
		/// request resumes only if the handler invokes that continuation.
		/// </summary>
		public Action<Action> ReconnectSession;
#region Initialize/OnFinalize

		/// <summary>
		/// Clears the auth flag and cookie, turns endpoint use back on and disposes gk. The
		/// endpoint, timeout and custom headers keep their values.
		/// </summary>
		override public void OnFinalize()
		{
			_enableBasicAuth = false;
			_useEndPoint = true;
			_cookie = string.Empty;
			if( gk != null )
			{
				gk.Dispose();
				gk = null;
			}
		}

		public bool EnableBasicAuth { set { _enableBasicAuth = value; } get { return _enableBasicAuth; } }
		public void UseEndPoint( bool enableFlag )
		{
			_useEndPoint = enableFlag;
		}

		public BasicAuthInfo BasicAuth
		{
			set { _basicAuthInfo = value; }
		}
		
		public void SetGk( GK _gk )
		{
			gk = _gk;
		}

		public int TimeoutSec{ set { timeoutSec = value; } get { return timeoutSec; } }


		public string EndPoint
		{
			get { return _endPoint; }
			set { _endPoint = value; }
		}

		/// <summary>
		/// An existing key keeps its value unless overwrite is true, so repeated calls from
		/// CreateRequest store the platform and device values only once.
		/// </summary>
		public void AddCustomHeader( string key, string value, bool overwrite = false )
		{
			if( _customHeader.ContainsKey( key ) )
			{
				if( overwrite )
				{
					_customHeader[key] = value;
				}
			}else
			{
				_customHeader.Add( key, value );
			}
		}

		public void RemoveCustomHeader( string key )
		{
			_customHeader.Remove( key );
		}

		public CRYPT_TYPE CryptType
		{
			set { crypt = value; }
			get { return crypt; }
		}

#endregion
		/// <summary>
		/// Turns a finished request into exactly one of these: a delayed retry, a session reconnect
		/// followed by a retry, a failure callback or a success callback.
		/// </summary>
		void OnDataLoaded( UnityWebRequest webRequest, Action retryCallback = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null  )
		{
			try
			{
				APIResponceCode errorCode = (APIResponceCode)webRequest.responseCode;
				// Runs before the status check, so error responses can also update the stored
				// cookie.
				SaveCookie( webRequest );
				// isError covers transport failures. Any status other than Success counts as an
				// error, including other success-range codes.
				if( webRequest.isError || (errorCode != APIResponceCode.Success) )
				{
					Debug.LogWarningFormat( "Server Error [url {2}], [code {0}], [error {1}]", webRequest.responseCode, webRequest.error, webRequest.url );
					// Only RequestTimeout spends the shared retry budget. The retry runs one
					// second later through DelayToAction and builds a fresh request.
					if( errorCode == APIResponceCode.RequestTimeout && CanRetry() && retryCallback != null )
					{
						Debug.LogWarningFormat( "Server Timeout -> Retry [count {0}], [url {1}]", timeouRetrytCount, webRequest.url );
						DelayToAction( retryCallback );
					}else if( errorCode == APIResponceCode.Unauthorized && ReconnectSession != null && retryCallback != null )
					{
						Debug.LogWarningFormat( "Reconnect Session -> [url {0}]", webRequest.url );
						var tm = webRequest.url;
						DelayToAction( () =>
						{
							ReconnectSession( () =>
							{
								tm = null;
								retryCallback();
							} );
						} );
					}
					else
					{
						// Anything else, including a timeout with no retry left, goes to
						// failedCallback with the raw or decoded body.
						if( failedCallback != null )
						{
							failedCallback( new ErrorInfo( webRequest.responseCode, GetResponceBody( webRequest ) ) );
						}
					}
				}else
				{
					if( successCallback != null )
					{
						successCallback( GetResponceBody( webRequest ) );
					}
				}
				// Reached on every branch because each retry creates a new request.
				webRequest.Dispose();
			}catch( Exception e)
			{
				// An exception thrown in the try block, including one from a callback, is logged
				// and not rethrown; the Dispose above is then skipped.
				Debug.LogWarning( e );
			}
		}

		public void Post( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			// Gives each new call a full retry budget before the coroutine starts.
			timeouRetrytCount = 0;
			StartCoroutine( PostImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
		}

		IEnumerator PostImpl( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			UnityWebRequest webRequest = CreateRequest( apiAction, UnityWebRequest.kHttpVerbPOST, requestData );
	        webRequest.Send();

	        // Reruns this coroutine with the same arguments, so each retry sends a freshly built
	        // request.
	        Action retry = () =>
	        {
				StartCoroutine( PostImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
	   		};
	        yield return CheckTimeOut( webRequest, retry, timeoutCallback );

	        // When TimedOut returns true, CheckTimeOut has already disposed the request and handed
	        // it to a retry, a timeout callback or failedCallback.
	        if( !TimedOut( webRequest, failedCallback ) ) OnDataLoaded( webRequest, retry, successCallback, failedCallback );
		}

		public void Get( string apiAction, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			timeouRetrytCount = 0;
			StartCoroutine( GetImpl( apiAction, successCallback, failedCallback, timeoutCallback ) );
		}

		/// <summary>
		/// Public, unlike the other Impl methods; calling it directly skips the retry-counter reset
		/// done by Get.
		/// </summary>
		public IEnumerator GetImpl( string apiAction, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			UnityWebRequest webRequest = CreateRequest( apiAction, UnityWebRequest.kHttpVerbGET );
	        webRequest.Send();

	        Action retry = () =>
	        {
	        	Debug.LogFormat( "<color=green>Retry GET: {0} </color>", apiAction  );
				StartCoroutine( GetImpl( apiAction, successCallback, failedCallback, timeoutCallback ) );
	   		};
	        yield return CheckTimeOut( webRequest, retry, timeoutCallback );

	        if( !TimedOut( webRequest, failedCallback ) ) OnDataLoaded( webRequest, retry, successCallback, failedCallback );
		}

		public void Put( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null  )
		{
			timeouRetrytCount = 0;
			StartCoroutine( PutImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
		}

		IEnumerator PutImpl( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null  )
		{
			UnityWebRequest webRequest = CreateRequest( apiAction, UnityWebRequest.kHttpVerbPUT, requestData );

			Action retry = () =>
	        {
				StartCoroutine( PutImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
   			};
			webRequest.Send();
			yield return CheckTimeOut( webRequest, retry, timeoutCallback );

	        if( !TimedOut( webRequest, failedCallback ) ) OnDataLoaded( webRequest, retry, successCallback, failedCallback );
		}

		public void Delete( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			timeouRetrytCount = 0;
			StartCoroutine( DeleteImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
		}

		IEnumerator DeleteImpl( string apiAction, string requestData = null, Action<string> successCallback = null, Action<ErrorInfo> failedCallback = null, Action<Action> timeoutCallback = null )
		{
			UnityWebRequest webRequest = CreateRequest( apiAction, UnityWebRequest.kHttpVerbDELETE, requestData );

			Action retry = () =>
	        {
				StartCoroutine( DeleteImpl( apiAction, requestData, successCallback, failedCallback, timeoutCallback ) );
   			};
			webRequest.Send();
			yield return CheckTimeOut( webRequest, retry, timeoutCallback );

	        if( !TimedOut( webRequest, failedCallback ) ) OnDataLoaded( webRequest, retry, successCallback, failedCallback );
		}

		/// <summary>
		/// Increments before comparing, so each call spends one attempt even when the caller then
		/// finds no retry callback.
		/// </summary>
		bool CanRetry()
		{
			timeouRetrytCount++;
			return timeouRetrytCount <= DEFAULT_TIMEOUT_RETRY_LIMIT;
		}

		/// <summary>
		/// Returns true only for requests that CheckTimeOut disposed, removing their entry. An
		/// entry of false means nobody took the request, so failedCallback gets a RequestTimeout
		/// ErrorInfo with an empty body.
		/// </summary>
		private bool TimedOut( UnityWebRequest webRequest, Action<ErrorInfo> failedCallback )
		{
			bool handled;
			if( !_timedOutRequests.TryGetValue( webRequest, out handled ) ) return false;
			_timedOutRequests.Remove( webRequest );
			if( !handled && failedCallback != null )
			{
				failedCallback( new ErrorInfo( (long)APIResponceCode.RequestTimeout, string.Empty ) );
			}
			return true;
		}

		/// <summary>
		/// Polls once per frame against scaled Time.time. With timeoutSec 20 and a start at 5.0,
		/// the request is abandoned on the first frame at or after 25.0.
		/// </summary>
		IEnumerator CheckTimeOut( UnityWebRequest request, Action retryCallBack, Action<Action> timeOutCallback )
		{
			float requestTime = Time.time;
			while ( request.isDone == false )
			{
				if (Time.time - requestTime < timeoutSec)
				{
					yield return null;
				}
				else
				{
					Debug.LogWarningFormat( "Network Unreachable. [count {0}], [url {1}]", timeouRetrytCount, request.url );
					request.Dispose();
					// Marked as handled first, then flipped to false below only when neither
					// callback takes the request.
					_timedOutRequests[request] = true;
					if( CanRetry() && retryCallBack != null )
					{
						Debug.LogWarningFormat( "Network Unreachable. -> Retry" );
						// The retry coroutine starts immediately, before the waiting Impl runs its
						// TimedOut check.
						retryCallBack();
					}else if( timeOutCallback != null )
                    {
						Debug.LogWarningFormat( "Network Unreachable. <OVER!>" );
						// The caller receives the retry action and may invoke it later to try
						// again.
						timeOutCallback( retryCallBack );
					}else
					{
						_timedOutRequests[request] = false;
					}
                    Debug.Log( "CheckTimeOut" + (Time.time - requestTime));
                    break;
				}
			}
			yield return null;
		}

		private void DelayToAction( Action action, float delaySec = 1.0f )
		{
			StartCoroutine( DelayToActionImpl( action, delaySec ) );
		}

		/// <summary>
		/// Waits scaled time, so a time scale of 0 delays the action indefinitely.
		/// </summary>
		IEnumerator DelayToActionImpl( Action action, float delaySec )
		{
			yield return new WaitForSeconds( delaySec );
			action.Invoke();
		}

		UnityWebRequest CreateRequest( string apiAction, string requestVerb, string requestData = null )
		{
			string url = string.Empty;
			if( _useEndPoint )
			{
				url = _endPoint;
				if( apiAction.StartsWith("/") )
				{
					if( url.EndsWith("/") )
						url = url.Substring(0, url.Length-1);
				}
				url += apiAction;
			}else
			{
				url = apiAction;
			}

			UnityWebRequest req = new UnityWebRequest( url, requestVerb );

			// The Content-Type follows the crypt setting.
			if( crypt == CRYPT_TYPE.GK )
			{
				req.SetRequestHeader( "Content-Type", "application/x-gk-json" );
			}else
			{
				req.SetRequestHeader( "Content-Type", "application/json; charset=UTF-8" );
			}

			if( !string.IsNullOrEmpty( _cookie ) )
			{
				req.SetRequestHeader( "Cookie", _cookie );
			}else
			{
				req.SetRequestHeader( "Cookie", "game=JalsaLia;" );
			}

			// overwrite is false, so these entries are stored the first time and then reused from
			// _customHeader.
			AddCustomHeader( "X-APP-PLATFORM", Device.PlatformName( true ) );
			AddCustomHeader( "X-APP-DEVICE", Device.DeviceName() );


			if( _enableBasicAuth )
			{
				string id_pass = string.Format( "{0}:{1}", _basicAuthInfo.Id, _basicAuthInfo.Pass );
				req.SetRequestHeader( "Authorization", "Basic " + Convert.ToBase64String( Encoding.UTF8.GetBytes( id_pass ) ) );
			}


			// Custom headers are set after the built-in ones.
			foreach( var kvp in _customHeader )
			{
				req.SetRequestHeader( kvp.Key, kvp.Value );
			}

			// A null or empty body attaches no upload handler.
			if( !string.IsNullOrEmpty( requestData ) )
			{
				byte[] rawData = Encoding.UTF8.GetBytes( requestData );

				if (crypt == CRYPT_TYPE.GK && gk != null )
				{
					rawData = gk.Encode(rawData);
				}

				req.uploadHandler = new UploadHandlerRaw( rawData );
			}

			// Buffered so GetResponceBody can read both text and raw bytes.
			req.downloadHandler = new DownloadHandlerBuffer();
			return req;
		}

		/// <summary>
		/// Replaces the whole stored cookie with the latest non-empty Set-Cookie header; an absent
		/// or empty header leaves it unchanged.
		/// </summary>
		void SaveCookie( UnityWebRequest request )
		{
			if( !string.IsNullOrEmpty( request.GetResponseHeader( "SET-COOKIE" ) ) )
			{
				_cookie = request.GetResponseHeader( "SET-COOKIE" );
			}
		}

		/// <summary>
		/// Decodes only when the response Content-Type is exactly "application/x-gk-json" and GK is
		/// active; any other response is returned as text.
		/// </summary>
		string GetResponceBody( UnityWebRequest req )
		{
			string result = req.downloadHandler.text;
			var contentType = req.GetResponseHeader( "Content-Type" );

			if( contentType != "application/x-gk-json" ) return result;

			if( crypt == CRYPT_TYPE.GK && gk != null )
			{
				try
				{
					var bytes = gk.Decode( req.downloadHandler.data );
					result = System.Text.Encoding.UTF8.GetString( bytes );
				}catch( Exception e )
				{
					Debug.LogWarning(e);
					// A decode failure becomes a synthetic error JSON with a fixed code and the
					// exception message, which ErrorInfo can then parse like a server error.
					result = "{\"error\":{" + string.Format( @"""code"" : ""A029"", ""message"":""{0}"", ""status"": 2929", e.Message ) + "}}";
				}
			}
			return result;
		}
	}
}
