/*
 * Downloads queued files one at a time in a coroutine and hands each result to that item's
 * callback. Callers fill the queue with AddQueue, then StartDownload runs DownloadLoop. The loop
 * sends each request, reports progress every frame and, when the request has no error, stores the
 * bytes on the DownloadQueue item. Once the queue is empty the completion callback runs, and
 * losing connectivity ends the loop early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using biscuit.Utils;
using UnityEngine.Networking;

namespace biscuit.Network
{
	/// <summary>
	/// After its download, rowData holds the bytes and downloadComplete is true only when the
	/// request had no error.
	/// </summary>
	public class DownloadQueue
	{
		public string url = string.Empty;
		public string name = string.Empty;

		public byte[] rowData;
		public bool downloadComplete;

		public DownloadQueue( string dist, string file )
		{
			url = dist;
			name = file;
		}
	}

	public class DownloadAgent : MonoBehaviour
	{
		/// <summary>
		/// Returned by AddQueue for an empty url, in place of the queue length.
		/// </summary>
		public readonly int QUEUE_URL_INVALID = 0xBEEF;

		private bool run;
		private readonly object _lock = new object();
		private Queue<QueueInfo> dlQ = new Queue<QueueInfo>();
		private System.Action completeCB;

		public void SetCompleteCallback( System.Action cb )
		{
			completeCB = cb;
		}

		/// <summary>
		/// Returns the queue length after adding, for example 3 when two items were already
		/// waiting.
		/// </summary>
		public int AddQueue( DownloadQueue queue, QueueDonloadEnd callback = null )
		{
			if( string.IsNullOrEmpty( queue.url ) )
			{
				return QUEUE_URL_INVALID;
			}else
			{
				dlQ.Enqueue( new QueueInfo( queue, callback ) );
				return dlQ.Count;
			}
		}

		/// <summary>
		/// run is set inside DownloadLoop, which Unity runs up to its first yield before
		/// StartCoroutine returns, so a second call while the loop runs only logs a warning.
		/// </summary>
		public void StartDownload( System.Action disconnectCallback, System.Action<string, float> progressCallback )
		{
			lock (_lock)
			{
				if( run )
				{
					Debug.LogWarning( "DownloadAgent was already run, wait until the finish." );
				}else
				{
					StartCoroutine( DownloadLoop( disconnectCallback, progressCallback ) );
				}
			}
		}

		struct QueueInfo
		{
			public DownloadQueue queue;
			public QueueDonloadEnd callback;
			
			public QueueInfo( DownloadQueue q, QueueDonloadEnd c )
			{
				queue = q;
				callback = c;
			}
		}

		public delegate void QueueDonloadEnd( DownloadQueue queue, string filename );
		
		IEnumerator DownloadLoop( System.Action disconnectCallback, System.Action<string, float> progressCallback )
		{
			lock( _lock )
			{
				run = true;
			}
			while( true )
			{
				if( dlQ.Count <= 0 )
				{
					break;
				}

				QueueInfo info = dlQ.Dequeue();

				UnityWebRequest request = new UnityWebRequest( info.queue.url );
				request.downloadHandler = new DownloadHandlerBuffer();

				var operation = request.Send();
		        while( !operation.isDone )
		        {
		        	// Losing connectivity aborts the current file, drops the rest of the queue and
		        	// skips completeCB; the agent can then be started again.
		        	if( Application.internetReachability == NetworkReachability.NotReachable )
					{
						request.Abort();
						request.Dispose();
						dlQ.Clear();
						lock( _lock )
						{
							run = false;
						}
						if( disconnectCallback != null )
						{
							disconnectCallback();
						}
						yield break;
					}
					if( progressCallback != null )
					{
						progressCallback( info.queue.name, operation.progress );
					}
					yield return null;
				}
                // A failed request leaves rowData and downloadComplete untouched, but the callback
                // below still runs.
                if( !request.isError )
				{
					info.queue.rowData = request.downloadHandler.data;
					info.queue.downloadComplete = true;
				}

				if( info.callback != null )
				{
					// Passes the name after its last "/", so "a/b/c.png" gives "c.png"; a name
					// with no slash gives index 0, which passes the whole name.
					int startIndex = info.queue.name.LastIndexOf( "/" ) + 1;
					info.callback( info.queue, info.queue.name.Substring(startIndex, info.queue.name.Length-startIndex ) );
				}
				request.Dispose();
			}

			if( completeCB != null )
			{
				completeCB();
			}

			lock( _lock )
			{
				run = false;
			}
			yield return null;
		}
	}
}
