/*
 * Names ad formats: banner, interstitial and banner icon.
 */
using UnityEngine;

namespace MPGamePackage
{
    public enum MpAdType
    {
        banner,
        interstitial,
        bannericon
    }
}
