/*
 * One cell in the ball skin grid, set up either as a random draw or as a skin. Pressing it passes
 * the cell index to the callback given at init. The IsOpened and IsUsing setters keep the stored
 * bool and the visuals (colors, sprite, size, check mark) in step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FENLEVIA.UI
{
	public class BallSkinCell : MonoBehaviour
	{
		bool _isOpend = false;
        bool _isUsing = false;
		BallSkinButtonType _buttonType;
		System.Action<int> _buttonAction;
		int _cellIdx;

		public Button button;
		public Image circleBg;
		public Image usingCircleBg;
		public Image skinImage;
		public Sprite lockSprite;
		public GameObject checkIcon;

		Sprite _bombSprite;

		public Color lockColor;
		public Color openColor;

        public bool IsUsing
        {
            get { return _isUsing; }
            set
            {
                _isUsing = value;
                usingCircleBg.enabled = _isUsing;
                checkIcon.SetActive(_isUsing);
            }
        }

		public bool IsOpened
        {
			get { return _isOpend;}
			set 
			{
				_isOpend = value;

				circleBg.color = _isOpend ? openColor : lockColor;
				// Both setter branches read _bombSprite and _cellIdx, so these must be assigned
				// before IsOpened is set, as the skin init does.
				skinImage.sprite = _isOpend ? _bombSprite : lockSprite;
                if(_cellIdx == -1)
                {
                    skinImage.SetNativeSize();
                }
                else
                {
                    skinImage.rectTransform.sizeDelta = new Vector2(160f, 160f);
                    //ball skin size
                }
            }
        }
        /// <summary>
        /// For Random
        /// </summary>
        public void InitBoomSkinCell(int cellIdx, Sprite diceSprite, int price, System.Action<int> onPressedGetRandomAction)
		{
			skinImage.sprite = diceSprite;
            // The random-draw init sets the backing field directly rather than going through
            // IsOpened, so the dice sprite and its 240x240 size are kept.
            skinImage.rectTransform.sizeDelta = new Vector2(240f, 240f);

            _buttonAction = onPressedGetRandomAction;
			_cellIdx = cellIdx;

			_isOpend = true;
            IsUsing = false;
            button.interactable = true;
        }

        public void InitBoomSkinCell(int cellIdx, bool isHaving, bool isUsing, Sprite bombSprite, 
			System.Action<int> onPressedSkinBuyAction)
		{
			_buttonType = BallSkinButtonType.Skin;
			
			_bombSprite = bombSprite;

            _cellIdx = cellIdx;
			_buttonAction = onPressedSkinBuyAction;

			IsOpened = isHaving;
			// A skin the player does not own is never shown as in use.
			IsUsing = isHaving ? isUsing : false;
            button.interactable = isHaving;
        }

		public void OnPressedCellButton()
		{
			switch(_buttonType)
			{
				case BallSkinButtonType.Skin :

					// Locked skin cells ignore the press. Cells of any other button type always
					// reach the callback.
					if(!_isOpend)
					{
						return;
					}

					break;
			}

			_buttonAction(_cellIdx);
		}
    }
}
