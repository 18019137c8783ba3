/*
 * Popup type that adds nothing; all behaviour comes from PopupBase.
 */
using FENLEVIA.Libraries;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.Base
{
    public class BlurPopup : PopupBase
    {
    }
}
