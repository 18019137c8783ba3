/*
 * Lists the banners a result screen can show.
 */
namespace UI.Popup
{
    public enum ResultBannerType
    {
        GetNewBall,
        MpFreeGem,
        AdFreeGem
    }
}
