/*
 * Kinds of obstacle an ObstacleSpawnInfo carries; None comes first, so it is the default value.
 */
namespace LineBomb.Ingame
{
    public enum ObstacleType
    {
        None,
        SmallSpike,
        BigSpike,
        BothSmallSpike,
        ThinSpike,
        CircleSpike,
        HoleSpike,
        SmallMovingSpike,
        FlagSpike
    }
}
