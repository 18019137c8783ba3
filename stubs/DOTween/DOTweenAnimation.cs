// Stand-in for DOTween Pro's DOTweenAnimation component (settings set as plain fields by the start code).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { Move, LocalMove, Rotate, LocalRotate, Scale, Fade }

        public AnimationType animationType;
        public float duration = 1f, delay, endValueFloat;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative, autoPlay = true, autoKill = true;
        public Vector3 endValueV3;
        public Tween tween;

        private void Start()
        {
            if (autoPlay) GetTween();
        }

        private Tween GetTween()
        {
            if (tween != null && tween.active) return tween;
            return tween = Create().SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative).SetAutoKill(autoKill);
        }

        private Tweener Create()
        {
            var t = transform;
            switch (animationType)
            {
                case AnimationType.Move: return t.DOMove(endValueV3, duration);
                case AnimationType.LocalMove: return t.DOLocalMove(endValueV3, duration);
                case AnimationType.Rotate: return DOTween.Vector(t, () => t.eulerAngles, v => t.eulerAngles = v, endValueV3, duration);
                case AnimationType.LocalRotate: return DOTween.Vector(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValueV3, duration);
                case AnimationType.Scale: return t.DOScale(endValueV3, duration);
                default:
                    var group = GetComponent<CanvasGroup>();
                    if (group != null) return group.DOFade(endValueFloat, duration);
                    var graphic = GetComponent<Graphic>();
                    return graphic != null ? graphic.DOFade(endValueFloat, duration) : GetComponent<SpriteRenderer>().DOFade(endValueFloat, duration);
            }
        }

        public void DOPlay() => GetTween().Play();
        public void DORestart() => GetTween().Restart();
        public void DORewind() => tween?.Rewind();

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }
    }
}
