// Stand-in for Google Play Games' Unity plug-in (GooglePlayGames.PlayGamesPlatform), the Social platform
// once activated. There is no Play Games service here: the user is never signed in, sign-in fails on the
// next frame as an answer from the service would come, and achievements are not reported.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static void Activate() => Social.Active = instance;

        public ILocalUser localUser => this;
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => Engine.Post(() => callback?.Invoke(false));
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => Engine.Post(() => callback?.Invoke(false));
        public void ShowAchievementsUI() { }
        public void SignOut() { }
    }
}
