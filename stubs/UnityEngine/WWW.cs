// Stand-in for UnityEngine.WWW, the legacy download: a GET over the same transport as UnityWebRequest
// (UNITY_HOSTS applies; local paths are read from disk). It finishes in the background, so the code may
// wait on it in a coroutine (it is a CustomYieldInstruction) or by polling isDone.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile HttpResult result;

        public WWW(string url)
        {
            Http.Start("GET", url ?? "", new List<KeyValuePair<string, string>>(), null, null, cancel.Token)
                .ContinueWith(t => result = t.Result, System.Threading.Tasks.TaskScheduler.Default);
        }

        public bool isDone => result != null;
        public override bool keepWaiting => !isDone;
        // Unity's WWW counts an HTTP error status as an error too.
        public string error => result == null ? null : result.error ?? (result.code >= 400 ? $"{result.code} {(System.Net.HttpStatusCode)result.code}" : null);
        public byte[] bytes => result?.body ?? Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() => cancel.Cancel();
    }
}
