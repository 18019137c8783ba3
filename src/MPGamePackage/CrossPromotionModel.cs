/*
 * Plain data holders for downloaded cross-promotion assets: a banner, an interstitial and an icon
 * with app name, each carrying Android and iOS store links. Each IsAllDownloadDone returns true
 * only when every field is non-null; CrossBanner and CrossIntersitial refuse to bind a model until
 * it does.
 */
using UnityEngine;

namespace MPGamePackage
{
    public class BannerModel
    {
        public Sprite appIcon;
        public Sprite bannerBG;
        public string andLink;
        public string iosLink;

        public BannerModel()
        {

        }

        public bool IsAllDownloadDone()
        {
            // Only null counts as missing, so an empty link string passes.
            if (appIcon == null || bannerBG == null || andLink == null || iosLink == null)
            {
                return false;
            }
            return true;
        }
    }

    public class IntersitialModel
    {
        public Sprite btn_close;
        public Sprite content;
        public Sprite btn_play;
        public string andLink;
        public string iosLink;

        public IntersitialModel()
        {

        }

        public bool IsAllDownloadDone()
        {
            // All three sprites and both links must be present before CrossIntersitial will bind
            // this model.
            if (btn_play == null || btn_close == null || content == null ||andLink == null || iosLink == null)
            {
                return false;
            }
            return true;
        }
    }

    public class BannerIconModel
    {
        public Sprite appIcon;
        public string appName;
        public string andLink;
        public string iosLink;

        public BannerIconModel()
        {

        }

        public bool IsAllDownloadDone()
        {
            if (appIcon == null || appName == null || andLink == null || iosLink == null)
            {
                return false;
            }
            return true;
        }
    }
}
