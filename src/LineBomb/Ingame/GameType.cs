/*
 * Distinguishes normal play from stage-based play.
 */
namespace LineBomb.Ingame {
    public enum GameType {
        Normal,
        Stage
    }
}
