/*
 * Names every sound effect and the two sound channels; ball jump has two entries with platform
 * suffixes, so callers choose one of them.
 */
namespace LineBomb.Sound {
    public enum EffectSound {
        ObstacleHit,

        BallJump_AND,
        BallJump_IOS,

        BallDestroy,

        GetFeverItem,
        GetGemItem,

        SwitchBall,
        Continue,

        GameOver,
        GameResult,

        FeverSound,
        HighScore,

        GetNewBallDice,
        GetNewBallPopup,

        Backbutton,
        ButtonClick
    }

    public enum SoundType {
        Bgm,
        SFX
    }
}
