/*
 * Lets a popup set its title from a PopupType value.
 */
using UI.Popup;

namespace FENLEVIA.Base
{
    public interface ITitleEditablePopup
    {
        void SetTitle(PopupType popupType);
    }
}
