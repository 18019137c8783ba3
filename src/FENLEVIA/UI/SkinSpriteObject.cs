using DG.Tweening;
using FENLEVIA.Sdb;
using UnityEngine;

namespace FENLEVIA.UI
{
    /// <summary>
    /// SkinKey 스프라이트로 같은 오브젝트의 SpriteRenderer 스프라이트를 바꾸고 changeTime 동안 나타나게 합니다.
    /// </summary>
    public class SkinSpriteObject : MonoBehaviour, ISkinSpriteObject
    {
        [SerializeField] private SkinSpriteKeys _skinKey;

        private Tweener _tween;

        public SkinSpriteKeys SkinKey => _skinKey;

        public void ChangeSprite(Sprite sprite, float changeTime)
        {
            // Ends the previous fade so it stops writing alpha to this renderer.
            _tween?.Kill();
            var spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;

            var alpha = 0f;
            _tween = DOTween.To(() => alpha, x =>
            {
                alpha = x;
                // Only alpha changes, so the new sprite fades in from fully transparent while
                // keeping its RGB tint.
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, x);
            }, 1f, changeTime).SetEase(Ease.Linear);
        }
    }
}
