/*
 * Static state of the current run, read and written directly by any code and not saved; each value
 * stays until something assigns it again.
 */
using System.Collections.Generic;
using LineBomb.Ingame;
using UI.Popup;

namespace FENLEVIA.Data
{
    // 한 판의 진행 상태 (저장하지 않는 값들)
    public static class GlobalValue
    {
        public static GameType gameType;
        public static int currChallengeIdx;
        public static int challengeCount;
        public static int currChallengeMaxObstacleCount;
        /// <summary>
        /// One list instance for the whole app; its entries remain between runs unless code clears
        /// them.
        /// </summary>
        public static List<float> spawnPosList = new List<float>();
        public static int newBallId;
        public static bool ignoreMapGene;
        public static bool isCharDistanceReset;
        public static bool isClearStage;
        public static bool isContinueFree;
        public static bool isGoGemStoreDuringGame;
        public static bool isImmediatelyGetBall;
        public static bool isLackGemTitle;
        public static bool isPassedTitleToStart;
        public static PopupType savePopupTypeDuringGame;
    }
}
