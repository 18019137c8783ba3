/*
 * Drives the whole game through Play's clicks, key presses and fixed game-time waits. It then
 * checks menus, scenes, popups and saved player data, read from the game's singletons. Every test
 * opens with Play.Start, which resets the engine and the GlobalValue statics and, unless
 * restarting, makes a fresh empty save folder, so each test begins as a new player. Begin starts a
 * run and clears the first-run tutorial, ToResult plays on to the result popup, and Until polls a
 * condition in 0.25 s steps. A popup counts as shown only while it is on top of PopupManager's
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using LineBomb.Ingame;
using LineBomb.Sound;
using UI.Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Stage mode, pause, ball store, gem store, settings, sound, back key.
    public class MenuTests
    {
        private static IngameController Ctl => Singleton<IngameController>.Instance;
        private static UserInfo User => Singleton<GameDataManager>.Instance.userInfo;
        private static Stack<FENLEVIA.Base.PopupBase> Popups => Singleton<PopupManager>.Instance.popupStack;
        private static SceneType Scene => Singleton<GameSceneManager>.Instance.CurrSceneType;

        /// <summary>
        /// Only the top of the stack counts, so a popup covered by another one reads as not shown.
        /// An empty stack gives false.
        /// </summary>
        private static bool Shown<T>() => Popups.Count > 0 && Popups.Peek() is T;

        /// <summary>
        /// Returns the text of every active object with that name, in Engine.AllObjects order, and
        /// the expected arrays follow that order. An object of that name with no Text component
        /// throws.
        /// </summary>
        private static string[] Texts(string name) =>
            Engine.AllObjects.Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<Text>().text).ToArray();

        /// <summary>
        /// Reads a private instance field of SoundManager by reflection. If no field has that name,
        /// GetField returns null and the cast call throws.
        /// </summary>
        private static AudioSource Source(string field) =>
            (AudioSource)typeof(SoundManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<SoundManager>.Instance);

        // game time passes until cond holds (at most max seconds)
        private static bool Until(Func<bool> cond, float max = 60f)
        {
            // Polls every 0.25 s of game time, so the default 60 s allows at most 240 waits. The
            // condition is checked once more after the loop, so a condition with side effects acts
            // one last time.
            for (var t = 0f; t < max && !cond(); t += 0.25f) Play.Wait(0.25f);
            return cond();
        }

        // the run starts; a new player first goes through the tutorial
        private static void Begin(string button, int n = 1)
        {
            Play.Click(button, n);
            // Two seconds let the run, and any tutorial popup, come up before the check.
            Play.Wait(2);
            if (Shown<TutorialPopup>()) Play.PassTutorial();
        }

        // plays on until the result popup and its buttons are up; revive: continue (free) after every death
        private static void ToResult(bool revive)
        {
            Assert.True(Until(() =>
            {
                // The click runs inside the polled condition, so every continue popup before the
                // result is answered. With revive false nothing is clicked, and the test relies on
                // the result popup coming up by itself.
                if (revive && Shown<ContinuePopup>()) Play.Click("Continue");
                return Shown<ResultPopup>();
            }));
            // Without this wait the Click calls that follow may find no visible button and return
            // false.
            Play.Wait(3);
        }

        [Fact]
        public void StageModeFailRetryClearUnlocksNextRewardsFirstClearAndAllClearGoesEndless()
        {
            Play.Start();
            Play.Click("Stage"); Play.Wait(1);
            // On a fresh save only stage 1 shows a number, and clicking the second cell does
            // nothing.
            Assert.Equal(new[] { "1", "", "", "", "" }, Texts("StageNumber"));
            Assert.False(Play.Click("StageCell", 2));
            Begin("StageCell");
            // The score label counts obstacles passed against the stage's total, which is 5 for
            // stage 1.
            Assert.Equal("0 / 5", Play.TextOf("Score"));

            // no continue: failed, retry offered
            ToResult(false);
            // Without continues the run ends short of five, so progress reads something like
            // "3/5". clearedChallengeIdx stays -1, meaning no stage is cleared.
            Assert.True(Ctl.Score < 5);
            Assert.Equal(Ctl.Score + "/5", Play.TextOf("ResultProgress"));
            Assert.Equal("FAILED", Play.TextOf("PassOrFail"));
            Assert.Equal(-1, User.clearedChallengeIdx);
            Assert.False(Play.Click("NextStage"));
            Assert.True(Play.Click("Retry"));

            // to the flag: cleared, first-clear reward, next stage unlocked
            GlobalValue.isContinueFree = true;
            ToResult(true);
            Assert.Equal("5/5", Play.TextOf("ResultProgress"));
            Assert.Equal("COMPLETED", Play.TextOf("PassOrFail"));
            // The first clear of stage 1 sets the index to 0 and pays 5 gems onto the fresh save's
            // 0.
            Assert.Equal((0, 5), (User.clearedChallengeIdx, User.gems));
            // After a clear there is no Retry button. Menu returns to the stage list in the
            // Challenge scene, where stage 2 is now numbered.
            Assert.False(Play.Click("Retry"));
            Assert.True(Play.Click("Menu")); Play.Wait(1);
            Assert.Equal(SceneType.Challenge, Scene);
            Assert.Equal(new[] { "1", "2", "", "", "" }, Texts("StageNumber"));

            // a second clear of stage 1 gives no reward
            Begin("StageCell");
            ToResult(true);
            // Both the index and the gem count are unchanged, and the result shows 0 stage gems.
            Assert.Equal((0, 5), (User.clearedChallengeIdx, User.gems));
            Assert.Equal("0", Play.TextOf("ResultStageGems"));

            // Plays stages 2 to 5. Here i is the zero-based index of the stage being played, so
            // after each clear clearedChallengeIdx equals i. The gems gained equal Ctl.GetGems,
            // which is at least 5 each time.
            for (var i = 1; i < 5; i++)
            {
                Assert.True(Play.Click("NextStage"));
                // The denominator is read from GlobalValue after NextStage has set up the stage.
                Assert.Equal($"0 / {GlobalValue.currChallengeMaxObstacleCount}", Play.TextOf("Score"));
                var gems = User.gems;
                ToResult(true);
                Assert.Equal(i, User.clearedChallengeIdx);
                Assert.True(Ctl.GetGems >= 5);
                Assert.Equal(gems + Ctl.GetGems, User.gems);
            }

            // After the fifth stage, NextStage opens the all-clear popup instead of another stage.
            // InfiniteMode then starts a Normal run, whose score label shows the plain score.
            Assert.True(Play.Click("NextStage")); Play.Wait(2);
            Assert.True(Shown<StageAllClearPopup>());
            Assert.True(Play.Click("InfiniteMode")); Play.Wait(2);
            Assert.Equal((SceneType.InGame, GameType.Normal, true), (Scene, GlobalValue.gameType, Ctl.IsPlaying));
            Assert.Equal(Ctl.Score.ToString(), Play.TextOf("Score"));
        }

        [Fact]
        public void PauseStopsTheBallUntilResumeAndHomeGoesToTitle()
        {
            Play.Start();
            Begin("TapToPlay");
            // The same character object is kept, so its distance can be compared across pause and
            // resume.
            var ball = Ctl.CurrCharacter;
            Assert.True(Play.Click("Pause"));
            var d = ball.CharacterDistance;
            Play.Wait(2);
            Assert.True(Shown<PausePopup>());
            // The distance must not change over two seconds of paused game time.
            Assert.Equal(d, ball.CharacterDistance);
            Assert.False(Play.Click("Pause")); // the popup's backdrop covers the game
            Assert.False(Play.Click("Right"));
            Assert.Single(Popups);
            Assert.True(Play.Click("Resume"));
            // Resume's click waits 0.1 s, which is enough for the ball to have moved.
            Assert.NotEqual(d, ball.CharacterDistance);
            Assert.Empty(Popups);

            // Pauses again; Home ends the run and returns to the title.
            Play.Click("Pause");
            Assert.True(Play.Click("Home")); Play.Wait(2);
            Assert.Equal((SceneType.Title, false), (Scene, Ctl.IsPlaying));
        }

        [Fact]
        public void BallStoreRandomBallForGemsChooseSkinTooFewGemsGoToGemStoreAndBack()
        {
            Play.Start();
            // 150 gems pay for one random ball, leaving 50 (a cost of 100), but not for a second
            // one.
            User.gems = 150;
            User.SaveData("gems");
            Play.Click("BoomStore"); Play.Wait(1);
            // A fresh save owns only ball 0, so the second cell cannot be chosen.
            Assert.False(Play.Click("BallCell", 2));

            Assert.True(Play.Click("GetRandomSkin")); Play.Wait(2);
            Assert.True(Shown<BallGetPopup>());
            var id = GlobalValue.newBallId;
            Assert.NotEqual(0, id);
            // The new ball is appended after ball 0.
            Assert.Equal(new[] { 0, id }, User.ballIdList);
            Assert.Equal(50, User.gems);

            // Escape closes the new-ball popup and leaves the stack empty.
            Play.Key(KeyCode.Escape); Play.Wait(1);
            Assert.Empty(Popups);
            // Cell n holds ball n-1, so id+1 picks the new ball and cell 1 puts ball 0 back.
            Assert.True(Play.Click("BallCell", id + 1));
            Assert.Equal(id, User.ballUsingId);
            Assert.True(Play.Click("BallCell", 1));
            Assert.Equal(0, User.ballUsingId);

            // With 50 gems the random ball is refused and the gem store opens titled "Not enough
            // gems". No ball is added, and Escape returns to the ball store, not the title.
            Play.Click("GetRandomSkin"); Play.Wait(1);
            Assert.Equal(SceneType.GemStore, Scene);
            Assert.Equal("Not enough gems", Play.TextOf("StoreTitle"));
            Assert.Equal(new[] { 0, id }, User.ballIdList);
            Play.Key(KeyCode.Escape); Play.Wait(1);
            Assert.Equal(SceneType.BallStore, Scene);
        }

        [Fact]
        public void GemStorePricesUnpaidAndPaidPurchasesAndFreeGems()
        {
            Play.Start();
            Play.Click("GemShop"); Play.Wait(1);
            Assert.Equal("Gem Store", Play.TextOf("StoreTitle"));
            Assert.Equal(new[] { "$2.99", "$0.99", "$2.99", "$4.99", "$9.99" }, Texts("Price"));
            // On the default Android platform the Restore button cannot be clicked.
            Assert.False(Play.Click("Restore"));

            // The button responds, but with no approved purchase no gems arrive. After
            // ApproveNextPurchaseForTest the same product gives 550.
            Assert.True(Play.Click("Buy", 3)); Play.Wait(1);
            Assert.Equal(0, User.gems);
            UnityPurchasing.ApproveNextPurchaseForTest();
            Play.Click("Buy", 3); Play.Wait(1);
            Assert.Equal(550, User.gems);
            UnityPurchasing.ApproveNextPurchaseForTest();
            // The approved purchase of the first product sets isRemovedAd, and that product's
            // price label is no longer active, leaving four.
            Play.Click("Buy", 1); Play.Wait(1);
            Assert.True(User.isRemovedAd);
            Assert.Equal(4, Texts("Price").Length);

            // Each video that is shown adds 10 gems: 550 becomes 560, then 570 after the failed
            // one.
            Assert.True(Play.Click("FreeGem")); Play.Wait(1);
            Assert.Equal(560, User.gems);
            // a video that fails to show gives nothing, and the next one still plays
            IronSource.FailNextShowForTest();
            Assert.True(Play.Click("FreeGem")); Play.Wait(1);
            Assert.Equal(560, User.gems);
            Assert.True(Play.Click("FreeGem")); Play.Wait(1);
            Assert.Equal(570, User.gems);
        }

        [Fact]
        public void IosGemStoreRestoreButtonStartsTheRestore()
        {
            var logs = Play.CaptureLog();
            // Runs the same flow on iPhone, where the Restore button exists and clicking it logs
            // the start message.
            Play.Start(platform: RuntimePlatform.IPhonePlayer);
            Play.Click("GemShop"); Play.Wait(1);
            Assert.True(Play.Click("Restore"));
            Assert.Contains("RestorePurchases started ...", logs);
        }

        [Fact]
        public void GemStoreFromTheContinuePopupReturnsToItWithTheGameOn()
        {
            Play.Start();
            Begin("TapToPlay");
            // Waits up to 60 s for the continue popup of the first death.
            Assert.True(Until(() => Shown<ContinuePopup>()));
            Assert.True(Play.Click("GemButton")); Play.Wait(1);
            Assert.Equal(SceneType.GemStore, Scene);
            // Opening the store takes the continue popup off the stack.
            Assert.Empty(Popups);

            Assert.True(Play.Click("Back")); Play.Wait(1); // the store's on-screen back (iOS has no back key)
            Assert.Equal(SceneType.InGame, Scene);
            // Coming back restores exactly one popup, the continue popup, and the run still counts
            // as playing.
            Assert.Equal(new[] { "ContinuePopup" }, Popups.Select(p => p.name));
            Assert.True(Ctl.IsPlaying);
            // Watching the continue video has the character running again within half a second.
            Assert.True(Play.Click("ContinueVideo")); Play.Wait(0.5f);
            Assert.Equal(CharacterState.Running, Ctl.CurrCharacter.CharacterState);
        }

        [Fact]
        public void SettingsShowVersionAndSfxSurvivesRestart()
        {
            Play.Start();
            Play.Click("Setting"); Play.Wait(1);
            Assert.Equal("Ver." + Application.version, Play.TextOf("GameVersion"));
            // Turns Sfx off. Restarting with restart: true keeps the same save folder, so the off
            // state has to come back from saved data.
            Assert.True(Play.Click("Sfx"));

            Play.Start(restart: true);
            Play.Click("Setting"); Play.Wait(1);
            Assert.False(Play.Find<Toggle>("Sfx").isOn);
        }

        // the switch sound is still playing one frame after the key
        private static bool SwitchSounds()
        {
            // A played effect clip is still playing one 1/60 s step after key A, so isPlaying
            // shows whether any sound was started.
            Engine.PressKey(KeyCode.A);
            Engine.Step(1f / 60f);
            return Source("_effSource").isPlaying;
        }

        [Fact]
        public void SoundFollowsSettings()
        {
            Play.Start();
            // The private music source is fetched once and checked after each toggle.
            var bgm = Source("_bgmSource");
            Assert.True(bgm.isPlaying);
            Assert.True(SwitchSounds());

            Play.Click("Setting"); Play.Wait(1);
            // With both toggles off, the music stops and key A makes no sound. Turning Bgm on
            // again restarts the music.
            Play.Click("Bgm");
            Play.Click("Sfx");
            Assert.False(bgm.isPlaying);
            Assert.False(SwitchSounds());
            Play.Click("Bgm");
            Assert.True(bgm.isPlaying);
        }

        [Fact]
        public void BackKeyClosesPopupLeavesMenusPausesRunAndQuitsFromTitle()
        {
            var logs = Play.CaptureLog();
            // The title's cross-promotion interstitial is left open here.
            Play.Start(keepCrossInterstitial: true);
            // While the interstitial is open, Escape does not quit, and its close button is still
            // there afterwards. On the bare title, Escape logs Application.Quit.
            Play.Key(KeyCode.Escape);
            Assert.DoesNotContain("Application.Quit", logs);
            Assert.True(Play.Click("CrossClose"));
            Play.Key(KeyCode.Escape);
            Assert.Contains("Application.Quit", logs);

            Play.Click("Setting"); Play.Wait(1);
            // Escape closes the settings popup.
            Play.Key(KeyCode.Escape);
            Assert.Empty(Popups);
            // Each of these menus is its own scene, and Escape from it returns to the title.
            foreach (var button in new[] { "Stage", "BoomStore", "GemShop" })
            {
                Play.Click(button); Play.Wait(1);
                Assert.NotEqual(SceneType.Title, Scene);
                Play.Key(KeyCode.Escape); Play.Wait(1);
                Assert.Equal(SceneType.Title, Scene);
            }

            Begin("TapToPlay");
            // In a run, Escape opens the pause popup. A second Escape closes it and leaves the
            // time scale at 1, so the game does not stay frozen.
            Play.Key(KeyCode.Escape);
            Assert.True(Shown<PausePopup>());
            Play.Key(KeyCode.Escape);
            Assert.Empty(Popups);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
