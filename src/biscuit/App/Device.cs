/*
 * Static helpers that describe the device from Unity's SystemInfo: a platform label of "Android",
 * "iOS" or "Other", an OS version cut out of the operating system string, and the model name with
 * brackets and quotes replaced; FullName joins the three with spaces.
 */
using UnityEngine;

namespace biscuit.App
{
    public class Device
    {
        public Device() { }

        public static string FullName()
        {
            // Passes false so the version is not added twice.
            return string.Format("{0} {1} {2}", PlatformName(false), OSVersion(), DeviceName());
        }

        public static string PlatformName(bool appendOsVersion)
        {
            var platformName = "Other";
            switch (UnityEngine.Application.platform)
            {
                case RuntimePlatform.Android:
                    platformName = "Android";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    platformName = "iOS";
                    break;
            }

            if (appendOsVersion)
            {
                platformName = string.Format("{0} {1}", platformName, OSVersion());
            }

            return platformName;
        }

        public static string OSVersion()
        {
            var fullName = UnityEngine.SystemInfo.operatingSystem;
            // Returned unchanged on platforms other than Android and iOS.
            var osVersion = "0.0.0";

            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // Keeps the text before the first '/', splits it on spaces and takes the third
                // piece: "Android OS 9 / API-28" gives "9"; fewer than three pieces throws.
                var origArr1 = fullName.Split(new char[] { '/' });
                fullName = origArr1[0];
                origArr1 = fullName.Split(new char[] { ' ' });
                osVersion = origArr1[2];
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var origArr1 = fullName.Split(new char[] { ' ' });
                // Takes the last space-separated piece: "iOS 14.2" gives "14.2".
                osVersion = origArr1[origArr1.Length - 1];
            }

            return osVersion;
        }

        public static string DeviceName()
        {
            // Parentheses become square brackets and double quotes become single quotes, so Model
            // (A) becomes Model [A].
            var name = UnityEngine.SystemInfo.deviceModel.Replace("(", "[").Replace(")", "]").Replace("\"", "'");
            return name;
        }
    }
}
