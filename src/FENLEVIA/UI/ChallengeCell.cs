/*
 * Draws one challenge button as locked, cleared or current, and reports its index when pressed.
 * Every visual is set on each call, so a reused grid cell keeps nothing from its previous index.
 */
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
	public class ChallengeCell : MonoBehaviour
	{
        public Button button;
        public Image circleBg;
        public Image challengingCircleBg;
        public Image lockImage;

        public Color lockColor;
        public Color openColor;
        public Text challengeIdxText;

        System.Action<int> _onPressedAction;
        int _challengeIdx;

        public void InitChallengeCell (int challengeIdx, ChallengingState challengingState,
                                    System.Action<int> onPressedChallengingButton)
        {
            bool isLocked = challengingState == ChallengingState.Locked;
            bool isChallenging = challengingState == ChallengingState.Challenging;

            _challengeIdx = challengeIdx;
            button.interactable = !isLocked;
            circleBg.color = isLocked ? lockColor : openColor;

            // Labels are 1-based, so index 0 shows "1". Locked cells show no number.
            challengeIdxText.text = isLocked ? string.Empty : (challengeIdx + 1).ToString();

            challengingCircleBg.enabled = isChallenging;

            lockImage.enabled = isLocked;

            // Locked cells keep no callback, and OnPressedChallengingButtonCell checks for null,
            // so a locked cell ignores presses even apart from its disabled button.
            _onPressedAction = isLocked ? null : onPressedChallengingButton;
        }

        public void OnPressedChallengingButtonCell()
        {
            if (_onPressedAction != null)
            {
                _onPressedAction(_challengeIdx);
            }
        }
	}
}
