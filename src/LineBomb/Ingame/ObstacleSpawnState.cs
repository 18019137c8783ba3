/*
 * Lists the contexts obstacles spawn in and each obstacle's jump type.
 */
namespace LineBomb.Ingame {
    public enum ObstacleSpawnState {
        Title,
        Ingame,
        Tutorial
    }

    public enum ObstacleJumpType {
        Jumpable,
        JumpableBoth,
        NonJumpable,
        NonJumpalbeBoth
    }
}
