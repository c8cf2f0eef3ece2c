/*
 * Keeps one player's uuid and user code in memory and persists them to an AES-encrypted
 * FlatBuffers file under the persistent data path. Load decrypts and parses the file into the two
 * fields. Save serializes the current fields through UserDataTable, encrypts them and overwrites
 * the file. Both fields start as the NonCreated marker, which Load treats like a missing value.
 */
using UnityEngine;
using Crypt = biscuit.Data.Crypt;
using biscuit.Utils;
using FlatBuffers;
using System;

namespace Y3.LocalData
{    
    public class UserGameData : biscuit.Utils.Singleton<UserGameData>
    {
        private const string NonCreated = "NonCreated";

        private bool loaded = false;

        static readonly string fileName = "_UserData.opy";

        private struct SelectServerInfo
        {
            public Int32 server_no;
        }

        /// <summary>
        /// Static, so the path is shared by every instance; SetSavePathDir rewrites it and must run
        /// before Load or Save to take effect.
        /// </summary>
        static string filePath = Application.persistentDataPath + "/" + fileName;

        public int ServerNo
        {
            get { return 0; }
            set { this.selectServerInfo.server_no = 0; }
        }

        // オリジナル 会員登録画面を表示させない対策用
        // プレイヤーデータの保存先を変更できるようにする
        public void SetSavePathDir(string prefix)
        {
            // The prefix goes directly before the file name, so prefix "b" gives
            // persistentDataPath/b_UserData.opy.
            UserGameData.filePath = Application.persistentDataPath + "/" +  prefix +  UserGameData.fileName;
        }

        SelectServerInfo selectServerInfo = new SelectServerInfo { };

        public bool IsLoaded()
        {
            return loaded;
        }

        string uuid = NonCreated;
        public string UUID
        {
            get { return uuid; }
            set { uuid = value; }
        }

        string userCode = NonCreated;
        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        void LoadSelectServer()
        {
            this.selectServerInfo = new SelectServerInfo { };
            this.selectServerInfo.server_no = 0;
           
        }

        public bool Load(bool reload = false)
        {
            // Without reload, a completed load is not repeated and the file is not read again.
            if (!reload && loaded) {
    
                return true; // ロード済み
            }

            LoadSelectServer();

            if (System.IO.File.Exists(filePath))
            {
                var buf = new ByteBuffer(Crypt.AES.DecryptAes(System.IO.File.ReadAllBytes(filePath)));

                Y3.FBS.UserDataTable userDataTable = Y3.FBS.UserDataTable.GetRootAsUserDataTable(buf);

                uuid = userDataTable.Uuid;
                userCode = userDataTable.UserCode;

                // A stored value that is empty or still the NonCreated marker counts as
                // unregistered, so false is returned and loaded keeps its earlier value.
                if (string.IsNullOrEmpty(uuid) || uuid.Equals(NonCreated)
                    || string.IsNullOrEmpty(userCode) || userCode.Equals(NonCreated))
                {

                    return false;
                }

                loaded = true;
                return true;
            }
            else
            {
                // No file means no registered user, so both fields fall back to the marker.
                loaded = false;

                uuid = NonCreated;
                userCode = NonCreated;

            }


            return false;
        }

        public void SaveSelectServer()
        {
           
        }

        public void Save()
        {
            FlatBufferBuilder builder = new FlatBufferBuilder(1);
            // Strings are created before StartUserDataTable because a FlatBuffers table can only
            // reference objects already written to the builder.
            var uuidOffset = builder.CreateString(this.uuid);
            var userCodeOffset = builder.CreateString(this.userCode);
            Y3.FBS.UserDataTable.StartUserDataTable(builder);
            Y3.FBS.UserDataTable.AddUuid(builder, uuidOffset);
            Y3.FBS.UserDataTable.AddUserCode(builder, userCodeOffset);
            var userDataOffset = Y3.FBS.UserDataTable.EndUserDataTable(builder);
            Y3.FBS.UserDataTable.FinishUserDataTableBuffer(builder, userDataOffset);

            System.IO.File.WriteAllBytes(filePath,
                Crypt.AES.EncryptAes(builder.SizedByteArray()));
        }
    }
}
