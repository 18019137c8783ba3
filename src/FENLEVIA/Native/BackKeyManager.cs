/*
 * Sends the Escape key, which is the back key on Android, to the popup manager when any popup is
 * open, and otherwise to the current scene. isEnable starts false, so input is ignored until
 * InitBackKeyManager has cached both managers.
 */
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UI;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.Native
{
    public class BackKeyManager : Singleton<BackKeyManager>
    {
        public bool isEnable { get; set; }
        PopupManager _popupMgr;
		GameSceneManager _sceneMgr;

        public void InitBackKeyManager()
        {
			_popupMgr = Singleton<PopupManager>.Instance;
			_sceneMgr = Singleton<GameSceneManager>.Instance;

            isEnable = true;
        }

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
                if(!isEnable) return;

				if (_popupMgr.popupStack.Count > 0)
				{
					_popupMgr.OnPressedBackKey();
				}
				else
				{
					_sceneMgr.GetCurrScene().OnPressedBackKey();
				}
			}
		}
    }
}
