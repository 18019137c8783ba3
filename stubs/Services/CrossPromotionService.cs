// Stand-in for the MP cross-promotion server: the promoted apps (name, store links, image paths under Resources), served locally, no network.
public class CrossPromotion
{
    public string appName;
    public string andLink;
    public string iosLink;
    public string iconPath;
    public string bannerPath;
    public string interPath;
}

public static class CrossPromotionService
{
    public const string CloseButtonPath = "CrossPromotion/btn_close";
    public const string PlayButtonPath = "CrossPromotion/btn_play";

    static readonly CrossPromotion[] promotions =
    {
        Entry("Color Star", "colorstar"),
        Entry("Boom Throw", "boomthrow"),
        Entry("Hopping Ball", "hoppingball"),
    };

    static CrossPromotion Entry(string appName, string id)
    {
        return new CrossPromotion
        {
            appName = appName,
            andLink = "market://details?id=com.mpgames." + id,
            iosLink = "itms-apps://itunes.apple.com/app/mpgames-" + id,
            iconPath = "CrossPromotion/icon_" + id,
            bannerPath = "CrossPromotion/banner_" + id,
            interPath = "CrossPromotion/inter_" + id,
        };
    }

    public static CrossPromotion[] GetPromotions()
    {
        return promotions;
    }
}
