/*
 * Holds the master data file list fetched from the url in the version info; Request returns that
 * url unchanged, and Clone is shallow, so the copy shares the resources array.
 */
using UnityEngine;
using Y3.Entities;

namespace Y3.Download {
    /// <summary>
    /// マスターデータリスト情報を格納するオブジェクト
    /// </summary>
    public class MasterDataListEntity : BaseEntity<MasterDataListEntity> {
        public DownloadManager.ResourceInfo[] resources;
        public MasterDataListEntity Clone() {
    		return MemberwiseClone() as MasterDataListEntity; 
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
