/*
 * A popup that the back key cannot dismiss and that removes itself after a set time.
 */
using System.Collections;
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using UnityEngine;

namespace UI.Popup
{
    public class LoadingPopup : PopupBase
    {
        // 결제 응답이 없어도 loadingPopupDuration 뒤에는 닫힌다
        public override IEnumerator ShowPopup()
        {
            yield return base.ShowPopup();
            yield return new WaitForSeconds(SdbInstance<CommonSetting>.Get().loadingPopupDuration);
            // This does nothing unless the loading popup is still the top popup.
            Singleton<PopupManager>.Instance.HideLoadingPopup();
        }

        public override void OnPressedBackKey()
        {
        }
    }
}
