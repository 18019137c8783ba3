using System.Collections.Generic;
using FENLEVIA.Libraries;
using UnityEngine;

namespace FENLEVIA.Native
{
    public class GameServiceManager : Singleton<GameServiceManager>
    {
        /// <summary>
        /// Maps each board to its platform leaderboard ID. A board that is missing here makes
        /// ReportScore throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<RankingBoardType, string> LeaderboardIds = new Dictionary<RankingBoardType, string>
        {
            { RankingBoardType.bestScore, "linebomb_best_score" }
        };

        public void ReportScore(RankingBoardType boardType, int score)
        {
            Social.ReportScore(score, LeaderboardIds[boardType], null);
        }

        public void ShowHighScoreRanking(RankingBoardType boardType)
        {
            Social.ShowLeaderboardUI();
        }
    }
}
