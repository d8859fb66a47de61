// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms): no sign-in service here, so nobody is ever signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    /// <summary>
    /// Declares only these members, unlike Unity's ISocialPlatform, which also has Authenticate,
    /// LoadScores and more.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    // The platform Social uses when no other is set: every request fails.
    public class Local : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }

        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore(" + score + ", " + board + "): not signed in");
            if (callback != null) callback(false);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress(" + achievementID + ", " + progress + "): not signed in");
            if (callback != null) callback(false);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI: not signed in");
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Get only here, unlike Unity, where Social.Active can also be set to another platform.
        /// </summary>
        public static ISocialPlatform Active { get; } = new Local();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
