// Stand-in for the sign-in, leaderboard and achievement services (GooglePlayGames with Unity's
// Social API). Nothing is reached over the network: the local player signs in unless a test sets
// failSignIn, and the scores, achievements and screens asked for are kept.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool failSignIn;
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !failSignIn;
            callback(authenticated);
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        public readonly List<string> screensShown = new List<string>();

        public ILocalUser localUser => user;

        public static void Activate() => UnityEngine.Social.Active = Instance;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = score;
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId) => screensShown.Add("Leaderboard " + leaderboardId);
        public void ShowAchievementsUI() => screensShown.Add("Achievements");
    }
}
