/*
 * Gathers the UI enums for goods, goods change animation, scenes, top text, challenge state and
 * ball skin buttons, plus two skin contracts. A skinned object reports a key from FENLEVIA.Sdb and
 * accepts either a color tween to an array of end colors or a sprite swap, each over a given
 * change time.
 */
using UnityEngine;
using FENLEVIA.Sdb;

namespace FENLEVIA.UI
{
    public enum GoodsType {
        Gems,
        None
    }

    public enum GoodsChangeType
    {
        CountUp,
        OncePunchScale,
        Once
    }

	public enum SceneType{
		None,
		Title,
		InGame,
		BallStore,
		GemStore,
		Challenge
	}

	public enum TopTextShowType{
		StageText,
		HighScore
	}

	public enum ChallengingState {
		Cleared,
		Challenging,
		Locked
	}

	public enum BallSkinButtonType {
		RandomSkin,
		Skin
	}

    public interface ISkinSpriteObject {
        void ChangeSprite(Sprite sprite, float changeTime);
        SkinSpriteKeys SkinKey { get; }
    }

    public interface ISkinObject {
        void TweenColor(Color[] endColors, float changeTime);
        SkinKeys SkinKey { get; }
    }

}
