using TMPro;
using UnityEngine;

namespace FENLEVIA.Effect
{
    /// <summary>
    /// 글자 이펙트 (획득한 젬 수 등): 재생 전에 표시할 글자를 받습니다.
    /// </summary>
    public class TextEffect : MonoBehaviour, ITextEffect
    {
        [SerializeField] private TMP_Text _text;

        /// <summary>
        /// Only sets the text. EffectManager calls it while the effect is still inactive, before it
        /// plays.
        /// </summary>
        public void SetValueBeforePlay(string text)
        {
            _text.text = text;
        }
    }
}
