/*
 * A flag obstacle whose graphic plays a punch-scale shake each time PlayShakeAnimation is called.
 */
using DG.Tweening;
using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// 스테이지 모드의 끝을 알리는 깃발. 클리어 시 흔들립니다.
    /// </summary>
    public class FlagObstacle : ObstacleBase
    {
        [SerializeField] private Vector3 _shakeStrength = new Vector3(0.3f, 0.3f, 0f);
        [SerializeField] private float _shakeDuration = 0.6f;

        public void PlayShakeAnimation()
        {
            _graphicTrs.DOKill();
            // Killing the tween can leave the graphic mid-shake, so the scale is reset first and
            // every punch starts from one.
            _graphicTrs.localScale = Vector3.one;
            _graphicTrs.DOPunchScale(_shakeStrength, _shakeDuration, 8, 0.5f);
        }
    }
}
