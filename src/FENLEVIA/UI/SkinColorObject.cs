using DG.Tweening;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    /// <summary>
    /// SkinKey 색으로 같은 오브젝트의 Graphic(Image/Text), SpriteRenderer 또는 ParticleSystem 색을 바꿉니다.
    /// </summary>
    public class SkinColorObject : MonoBehaviour, ISkinObject
    {
        [SerializeField] private SkinKeys _skinKey;

        private Tweener _tween;

        public SkinKeys SkinKey => _skinKey;

        // 현재 색에서 endColors 를 차례로 지나 마지막 색으로 changeTime 동안 바뀝니다.
        public void TweenColor(Color[] endColors, float changeTime)
        {
            // Stops any running color tween first, so two tweens never write the color at once and
            // the new one starts from the color shown now.
            _tween?.Kill();
            var startColor = GetColor();
            var ratio = 0f;
            // Progress runs 0 to 1 over the segments. With two endColors: 0.25 gives pos 0.5, idx
            // 0, halfway from start to endColors[0]; 1.0 gives pos 2, idx capped to 1, t 1,
            // exactly endColors[1].
            _tween = DOTween.To(() => ratio, x =>
            {
                ratio = x;
                var pos = x * endColors.Length;
                var idx = Mathf.Min((int)pos, endColors.Length - 1);
                SetColor(Color.Lerp(idx == 0 ? startColor : endColors[idx - 1], endColors[idx], pos - idx));
            }, 1f, changeTime).SetEase(Ease.Linear);
        }

        private Color GetColor()
        {
            var graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                return graphic.color;
            }

            var spriteRenderer = GetComponent<SpriteRenderer>();
            // Needs a Graphic, SpriteRenderer or ParticleSystem on the same object; checked in
            // that order.
            return spriteRenderer != null ? spriteRenderer.color : GetComponent<ParticleSystem>().main.startColor.color;
        }

        private void SetColor(Color color)
        {
            var graphic = GetComponent<Graphic>();
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (graphic != null)
            {
                graphic.color = color;
            }
            else if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
            }
            else
            {
                var main = GetComponent<ParticleSystem>().main;
                // Replaces any gradient or random start color with this single color.
                main.startColor = new ParticleSystem.MinMaxGradient { color = color };
            }
        }
    }
}
