using DG.Tweening;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    /// <summary>
    /// SkinKey 스프라이트로 같은 오브젝트의 Image 또는 SpriteRenderer 스프라이트를 바꾸고 changeTime 동안 나타나게 합니다.
    /// </summary>
    public class SkinSpriteObject : MonoBehaviour, ISkinSpriteObject
    {
        [SerializeField] private SkinSpriteKeys _skinKey;

        private Tweener _tween;

        public SkinSpriteKeys SkinKey => _skinKey;

        public void ChangeSprite(Sprite sprite, float changeTime)
        {
            _tween?.Kill();
            var image = GetComponent<Image>();
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (image != null)
            {
                image.sprite = sprite;
            }
            else
            {
                spriteRenderer.sprite = sprite;
            }

            var alpha = 0f;
            _tween = DOTween.To(() => alpha, x =>
            {
                alpha = x;
                if (image != null)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, x);
                }
                else
                {
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, x);
                }
            }, 1f, changeTime).SetEase(Ease.Linear);
        }
    }
}
