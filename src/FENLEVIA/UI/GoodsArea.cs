using DG.Tweening;
using FENLEVIA.Base;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class GoodsArea : CanvasRootObject
    {
        [SerializeField] private Text _valueText;

        private int _value;
        private Tween _countTween;

        public void ChangeValue(int value, GoodsChangeType changeType, float time)
        {
            // Kills any running count so two tweens never write the label at once.
            _countTween?.Kill();
            switch (changeType)
            {
                case GoodsChangeType.CountUp:
                    // Counts from the last value shown, for example from 120 down to 100 over 0.2
                    // s.
                    _countTween = DOTween.To(() => _value, x => SetValue(x), value, time);
                    break;
                case GoodsChangeType.OncePunchScale:
                    SetValue(value);
                    _valueText.transform.DOKill();
                    // Scale is reset first so repeated punches never start from an already
                    // enlarged size.
                    _valueText.transform.localScale = Vector3.one;
                    _valueText.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 8, 0.5f);
                    break;
                case GoodsChangeType.Once:
                    SetValue(value);
                    break;
            }
        }

        private void SetValue(int value)
        {
            _value = value;
            _valueText.text = value.ToString();
        }
    }
}
