/*
 * A hole obstacle with an IsEnableHole flag: InitObstacle raises it after the base setup, and
 * BlowUpObstacle and Release lower it before their base calls.
 */
using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// 선에 뚫린 구멍. 터지기 전까지 캐릭터가 달려서 지나가면 떨어집니다.
    /// </summary>
    public class HoleSpike : ObstacleBase
    {
        public bool IsEnableHole { get; private set; }

        public override void InitObstacle(Sprite[] obstacleSprites, int spawnIdx)
        {
            base.InitObstacle(obstacleSprites, spawnIdx);
            IsEnableHole = true;
        }

        public override void BlowUpObstacle(bool isShowCrashSprite = true, bool isDeleteObstacleList = true, bool isOnSound = true)
        {
            // Lowered before the base call, so anything reading the flag during that call already
            // sees the hole as closed.
            IsEnableHole = false;
            base.BlowUpObstacle(isShowCrashSprite, isDeleteObstacleList, isOnSound);
        }

        public override void Release()
        {
            IsEnableHole = false;
            base.Release();
        }
    }
}
