// Stand-in for UnityEngine.Social (Unity's ranking API: score reports and the leaderboard): reports are logged, the best score per leaderboard is kept locally in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Social
    {
        const string Key = "Social.bestScores";

        static Dictionary<string, long> LoadScores()
        {
            return PlayerPrefs.GetString(Key).Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('=')).ToDictionary(p => p[0], p => long.Parse(p[1]));
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("[Ranking] report " + board + ": " + score);
            var scores = LoadScores();
            if (!scores.TryGetValue(board, out long best) || score > best)
            {
                scores[board] = score;
                PlayerPrefs.SetString(Key, string.Join("\n", scores.Select(p => p.Key + "=" + p.Value)));
            }
            // The callback always gets true here, and the score is only kept locally; Unity passes
            // whether the platform accepted the report.
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("[Ranking] leaderboard");
            foreach (var p in LoadScores())
            {
                Debug.Log("[Ranking] " + p.Key + ": " + p.Value);
            }
        }
    }
}
