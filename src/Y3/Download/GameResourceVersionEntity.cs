/*
 * Holds the version and list url for each resource category (asset bundles, master data and sound)
 * as returned by the version API, and DownloadManager compares a local instance with a server
 * instance category by category.
 */
using System;
using biscuit.Utils;
using Y3;
using Y3.Entities;

namespace Y3.Download
{
    public static class ResouceTypeExtension
    {
        /// <summary>
        /// Because it is an extension named ToString, type.ToString() never selects it, since the
        /// instance method takes precedence; it has to be called as
        /// ResouceTypeExtension.ToString(type). Values not listed return an empty string.
        /// </summary>
        public static string ToString(this ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Game:
                    return "game";

                case ResourceType.ScenarioCommon:
                    return "scenario_common";
            }

            return string.Empty;
        }
    }

    public class GameResourceVersionEntity : BaseEntity<GameResourceVersionEntity>
    {
        public class VersionInfo {
            public string version=String.Empty;
            public string url = String.Empty;
        }
        public class VersionList
        {
            public VersionInfo asset_bundle = new VersionInfo();
            public VersionInfo master_data = new VersionInfo();
            public VersionInfo sound = new VersionInfo();
        }

        public VersionList version = new VersionList();

        /// <summary>
        /// Compares only the three version strings, not the urls; rve and every version string on
        /// this instance must be non-null.
        /// </summary>
        public bool Equals(GameResourceVersionEntity rve)
        {
            if (this.version.asset_bundle.version.Equals(rve.version.asset_bundle.version) 
                && this.version.master_data.version.Equals(rve.version.master_data.version)
                && this.version.sound.version.Equals(rve.version.sound.version))
            {
                return true;
            }
            return false;
        }

        public class Request : EntityRequest
        {
            private readonly string type = string.Empty;
            public Request(string t) {
                this.type = t;
            }
            public override string ApiFullURL() {
                return string.Format(configs[typeof(GameResourceVersionEntity)].apiPath, type);
            }
        }
    }

}
