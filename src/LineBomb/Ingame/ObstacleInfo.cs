/*
 * Pairs a spawned obstacle instance with the type it was created as.
 */
namespace LineBomb.Ingame
{
	public struct ObstacleInfo
	{
		public ObstacleBase obstacleObj;
		public ObstacleType obstacleType;

		public ObstacleInfo(ObstacleBase obstacleObj, ObstacleType obstacleType)
		{
			this.obstacleObj = obstacleObj;
			this.obstacleType = obstacleType;
		}
	}
}
