/*
 * Holds the sound file list fetched from the url in the version info; Request uses that url as is,
 * and Clone is shallow, so the copy shares the resources array.
 */
using UnityEngine;
using Y3.Entities;

namespace Y3.Download {
    /// <summary>
    /// サウンドリスト情報を格納するオブジェクト
    /// </summary>
    public class SoundListEntity : BaseEntity<SoundListEntity> {
        public DownloadManager.ResourceInfo[] resources;
        public SoundListEntity Clone() {
    		return MemberwiseClone() as SoundListEntity; 
    	}

        public class Request : EntityRequest {
            public string url;
            public Request(string u) {
                url = u;
            }

            public override string ApiFullURL() {
                return url;
            }
        }
    }
}
