// Stand-in for DOTween Pro's DOTweenAnimation component (settings set as plain fields by the start code).
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { Scale }

        public AnimationType animationType;
        public float duration = 1f;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true, autoKill = true;
        public Vector3 endValueV3;
        public Tween tween;

        private void Start()
        {
            // With autoPlay off, no tween exists here until DOPlay or DORestart runs; DOTween
            // Pro's component creates it paused instead.
            if (autoPlay) GetTween();
        }

        private Tween GetTween()
        {
            if (tween != null && tween.active) return tween;
            return tween = transform.DOScale(endValueV3, duration).SetLoops(loops, loopType).SetAutoKill(autoKill);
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
