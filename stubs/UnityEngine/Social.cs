// Stand-in for the Unity engine's social platform: the local player is signed in; reported scores are kept per
// board (best score of each player) and loaded back ranked; achievement reports succeed and are recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    public interface IScore
    {
        long value { get; }
        string userID { get; }
        int rank { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class User : ILocalUser
        {
            public string userName { get; set; }
            public string id { get; set; }
            public Texture image => null;
            /// <summary>
            /// Always true here. In Unity, the local user stays unauthenticated until Authenticate
            /// succeeds.
            /// </summary>
            public bool authenticated => true;
        }

        sealed class Score : IScore
        {
            public long value { get; set; }
            public string userID { get; set; }
            public int rank { get; set; }
        }

        static readonly User player = new User { id = "local", userName = "Player" };
        static readonly Dictionary<string, User> users = new Dictionary<string, User>();
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        internal static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser => player;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Report(board, player.id, player.userName, score);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            callback(true);
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) =>
            callback(userIDs.Where(users.ContainsKey).Select(id => (IUserProfile)users[id]).ToArray());

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            var scores = boards.TryGetValue(board, out var b) ? b : new Dictionary<string, long>();
            callback(scores.OrderByDescending(s => s.Value)
                .Select((s, i) => (IScore)new Score { userID = s.Key, value = s.Value, rank = i + 1 }).ToArray());
        }

        internal static void Report(string board, string userId, string userName, long value)
        {
            users[userId] = userId == player.id ? player : new User { id = userId, userName = userName };
            if (!boards.TryGetValue(board, out var scores)) boards[board] = scores = new Dictionary<string, long>();
            scores[userId] = scores.TryGetValue(userId, out long best) ? Math.Max(best, value) : value;
        }

        internal static void Reset()
        {
            users.Clear();
            boards.Clear();
            achievements.Clear();
        }
    }
}
