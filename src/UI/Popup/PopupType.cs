/*
 * Lists the popups the UI can open; ITitleEditablePopup takes one of these to set a title.
 */
namespace UI.Popup
{
    public enum PopupType
    {
        SettingPopup,
        BallGetPopup,
        LoadingPoupup,
        ContinuePopup,
        ResultPopup,
        TutorialPopup,
        PausePopup,
        StageAllClearPopup
    }
}
