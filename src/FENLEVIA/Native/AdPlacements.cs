/*
 * Names interstitial and rewarded ad placements; only the interstitial placements include a None
 * value.
 */
namespace FENLEVIA.Native {

    public enum InterPlacement {
        None,
        DefaultInterstitial
    }

    public enum RewardPlacement {
        GemReward,
        ContinueReward
    }
}
