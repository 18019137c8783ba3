/*
 * Keys that ISkinObject and ISkinSpriteObject in FENLEVIA.UI report to say which skinned element
 * they are.
 */
namespace FENLEVIA.Sdb
{
    public enum SkinKeys
    {
        ContinueBg,
        ContinueBtnAds,
        ContinueBtnGems,

		ResultBtnCell,
		IngamePhraseText,
		IngameScoreText,
		IngameBg,
		IngameBgParticle,
		ResultStageText
    }

    public enum SkinSpriteKeys {
        IngameGradient
    }
}
