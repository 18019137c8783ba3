/*
 * Popup offered after the last stage: its button switches the global game type to Normal, marks
 * the title as passed, loads the in-game scene and closes the popup.
 */
using LineBomb.Ingame;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;

namespace UI.Popup
{
    public class StageAllClearPopup : PopupBase
    {
        public void OnPressedInfiniteMode()
        {
            GlobalValue.gameType = GameType.Normal;
            GlobalValue.isPassedTitleToStart = true;
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.InGame, true, false, false);
            Singleton<PopupManager>.Instance.PopHidePopup();
        }
    }
}
