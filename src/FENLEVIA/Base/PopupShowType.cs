/*
 * Lists the ways a popup can be shown, including not at all.
 */
namespace FENLEVIA.Base
{
    public enum PopupShowType
    {
        None,
        Common,
        ScaleUp
    }
}
