/*
 * A spike that, once OnStartMoving gets two points, jumps to the first and moves to the second and
 * back forever with InOutQuad easing, each leg taking _moveDuration; Release stops that movement.
 */
using DG.Tweening;
using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// 맵이 정해준 두 지점 사이를 계속 왕복하는 작은 가시 (SmallMovingSpike).
    /// </summary>
    public class MovingSpike : ObstacleBase, IMovingObstacle
    {
        [SerializeField] private float _moveDuration = 0.8f;

        public void OnStartMoving(Vector2 aPos, Vector2 bPos)
        {
            transform.DOKill();
            transform.position = aPos;
            transform.DOMove(bPos, _moveDuration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }

        public override void Release()
        {
            transform.DOKill();
            base.Release();
        }
    }
}
