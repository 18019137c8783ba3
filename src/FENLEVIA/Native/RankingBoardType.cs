/*
 * Names two ranking board views: best score and show all.
 */
namespace FENLEVIA.Native {
    public enum RankingBoardType {
        bestScore,
        showAll
    }
}
