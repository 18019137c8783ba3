using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// 생성될 장애물 하나의 정보 (방향, 점프 가능 여부, 위치, 같은 방향 기준 점유 구간)
    /// </summary>
    public class ObstacleSpawnInfo
    {
        public bool isInverse;
        public bool isJumpable;
        public bool isBoth;
        public ObstacleType obstacleType;
        public float skinWidthHalf;
        public float spawnDistancePos;
        public float obstacleMin;
        public float obstacleMax;

        public ObstacleSpawnInfo(bool isInverse, bool isJumpable, bool isBoth, ObstacleType obstacleType)
        {
            this.isInverse = isInverse;
            this.isJumpable = isJumpable;
            this.isBoth = isBoth;
            this.obstacleType = obstacleType;
        }

        // ignoreLastDistance: 같은 방향 누적 거리(이 장애물 포함), 장애물은 [끝 - totalWidth, 끝] 가운데에 skinWidthHalf 만큼 차지
        public void SetObstacleMinMaxByIgnoreInfo(float ignoreLastDistance, float totalWidth, float skinWidthHalf)
        {
            var center = ignoreLastDistance - totalWidth / 2f;
            obstacleMin = center - skinWidthHalf;
            obstacleMax = center + skinWidthHalf;
        }
    }

    public class ObstacleItemSpawnInfo
    {
        public ObstacleSpawnInfo obstacleSpawnInfo;
        public Vector2 minMaxDistance;

        public ObstacleItemSpawnInfo(ObstacleSpawnInfo obstacleSpawnInfo, Vector2 minMaxDistance)
        {
            this.obstacleSpawnInfo = obstacleSpawnInfo;
            this.minMaxDistance = minMaxDistance;
        }
    }
}
