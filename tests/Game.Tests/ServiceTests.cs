/*
 * Drives the running game through Play helpers and checks its services by log lines, saved user
 * fields and on-screen state. Every test begins with Play.Start, and _logs, filled once per test
 * instance, lets Count tally lines by prefix. PlayToResult is the shared path from the title
 * through a run to the result popup, used before the ad, ranking and saved-data checks. Ad
 * failures and purchase approvals are set through test hooks just before the click they are meant
 * to affect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UI.Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    // Ads, cross promotion, ranking, colours and ball skins, saved data.
    public class ServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own captured list;
        /// tests clear it to count only what follows.
        /// </summary>
        private readonly List<string> _logs = Play.CaptureLog();
        /// <summary>
        /// Matches on the start of a line, so a longer line such as a full store link still counts
        /// under a shorter prefix.
        /// </summary>
        private int Count(string start) => _logs.Count(l => l.StartsWith(start));
        private static UserInfo User => Singleton<GameDataManager>.Instance.userInfo;
        /// <summary>
        /// Sums the red, green and blue differences and ignores alpha; channels off by 0.004, 0.003
        /// and 0.002 sum to 0.009, which is under 0.01, so they count as equal.
        /// </summary>
        private static bool Near(Color a, Color b) => Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.01f;

        // title → game (tutorial on the first play) → die → give up → result buttons shown
        private static void PlayToResult(bool fromTitle = true, bool tutorial = false)
        {
            if (fromTitle)
            {
                Assert.True(Play.Click("TapToPlay"));
                Play.Wait(1);
            }
            if (tutorial) Play.PassTutorial();
            // Polls up to 200 times at half a second, about 100 seconds, for the give-up button;
            // if it never shows, the popup assertion below fails instead.
            for (var i = 0; i < 200 && !Play.Click("NoThanks"); i++) Play.Wait(0.5f);
            Play.Wait(3);
            // The result popup must be on top of the popup stack, since callers go on to click
            // Retry or Home there.
            Assert.IsType<ResultPopup>(Singleton<PopupManager>.Instance.popupStack.Peek());
        }

        [Fact]
        public void AdsBannerInGameInterstitialsPacedNoneAfterRemoveAd()
        {
            Play.Start();
            Assert.Equal(0, Count("[Ads] banner shown"));
            PlayToResult(tutorial: true);
            Assert.Equal(1, Count("[Ads] banner shown"));
            // plays 1 and 2 are free of interstitials, the 3rd's fails to show and the retry goes on all the same,
            // the 4th has none, the 5th shows one, the 6th not (interval 2)
            Assert.True(Play.Click("Retry"));
            PlayToResult(false);
            Assert.True(Play.Click("Retry"));
            PlayToResult(false);
            Assert.Equal(0, Count("[Ads] interstitial"));
            // Makes the interstitial due on the third retry fail, so the next check proves a new
            // run starts anyway.
            IronSource.FailNextShowForTest();
            Assert.True(Play.Click("Retry"));
            Play.Wait(1);
            Assert.True(Singleton<IngameController>.Instance.IsPlaying);
            // Plays 4 and 5 each end with a retry; with interval 2 only one of them shows an
            // interstitial.
            for (var play = 4; play <= 5; play++)
            {
                PlayToResult(false);
                Assert.True(Play.Click("Retry"));
            }
            Assert.Equal(1, Count("[Ads] interstitial"));
            PlayToResult(false);
            // Going home after the sixth play shows no interstitial and hides the banner once.
            Assert.True(Play.Click("Home"));
            Play.Wait(1);
            Assert.Equal(1, Count("[Ads] interstitial"));
            Assert.Equal(1, Count("[Ads] banner hidden"));

            Assert.True(Play.Click("GemShop"));
            Play.Wait(1);
            // Approves the purchase the next Buy click starts, which sets the remove-ads flag
            // checked below.
            UnityPurchasing.ApproveNextPurchaseForTest();
            Assert.True(Play.Click("Buy"));
            Assert.True(User.isRemovedAd);
            Play.Key(KeyCode.Escape);
            Play.Wait(1);
            // Cleared so the counts below cover only the seventh play.
            _logs.Clear();
            PlayToResult(); // 7th play: pacing says show, remove-ads says no
            Assert.True(Play.Click("Retry"));
            Play.Wait(1);
            Assert.Equal(0, Count("[Ads] interstitial"));
            Assert.Equal(0, Count("[Ads] banner shown"));
        }

        [Fact]
        public void CrossPromotionInterstitialBannerAndMpGemsBanner()
        {
            Play.Start(keepCrossInterstitial: true);
            Assert.True(Play.Click("CrossOpen"));
            Assert.Equal(1, Count("OpenURL: market://details?id=com.mpgames."));
            Assert.True(Play.Click("CrossClose"));
            // Once closed, the popup's open button is gone, so the click finds nothing.
            Assert.False(Play.Click("CrossOpen"));
            Assert.True(Play.Click("CrossBanner"));
            // The popup and the banner each open one store link.
            Assert.Equal(2, Count("OpenURL: market://"));

            PlayToResult(tutorial: true);
            var gems = User.gems;
            Assert.True(Play.Click("MpGemsBanner"));
            Play.Wait(1);
            Assert.Equal(3, Count("OpenURL: market://"));
            // The result banner adds 20 gems, opens a third store link and returns to the title.
            Assert.Equal(gems + 20, User.gems);
            Assert.Equal(SceneType.Title, Singleton<GameSceneManager>.Instance.CurrSceneType);
            // paced: not offered again for mpCoinPacingMin minutes
            var banner = Play.Find<MpGemsResultBanner>();
            var next = Singleton<GameDataManager>.Instance.adInfo.resetMpCoinTime - DateTime.Now;
            // The next offer lies 30 minutes ahead; the lower bound allows for time spent since
            // the click.
            Assert.InRange(next.TotalMinutes, 29.9, 30);
            Assert.False(banner.IsCanShow());
            // A reset time one second in the past makes the banner offerable again.
            Singleton<GameDataManager>.Instance.adInfo.resetMpCoinTime = DateTime.Now.AddSeconds(-1);
            Assert.True(banner.IsCanShow());
        }

        [Fact]
        public void RankingShowsLeaderboardAndTheResultReportsTheRunsScore()
        {
            Play.Start();
            Assert.True(Play.Click("Ranking"));
            // Before any run the button logs only the leaderboard line and reports no score.
            Assert.Equal(new[] { "[Ranking] leaderboard" }, _logs.Where(l => l.StartsWith("[Ranking]")));
            PlayToResult(tutorial: true);
            // The run's final score is reported under the best-score key when the result is
            // reached.
            Assert.Contains("[Ranking] report linebomb_best_score: " + Singleton<IngameController>.Instance.Score, _logs);
            _logs.Clear();
            Assert.True(Play.Click("Ranking"));
            Assert.Equal("[Ranking] leaderboard", _logs.First(l => l.StartsWith("[Ranking]")));
        }

        [Fact]
        public void SkinColoursFollowDifficultyAndFeverAndBallSkinFollowsStore()
        {
            Play.Start();
            var skins = SdbInstance<UISkinSetting>.Get().uiSkinSetDictionary;
            var bg = Play.Find<SpriteRenderer>("Bg");
            Assert.True(Play.Click("TapToPlay"));
            Play.Wait(1);
            Play.PassTutorial();
            // After the tutorial the background uses the yellow skin's colour.
            Assert.True(Near(skins[ColorType.Yellow].colorsDictionary[SkinKeys.IngameBg], bg.color));
            Singleton<IngameController>.Instance.OnStartFeverMode(); // what a fever item does
            Play.Wait(1);
            // Fever switches the background to the dark skin's colour.
            Assert.True(Near(skins[ColorType.Dark].colorsDictionary[SkinKeys.IngameBg], bg.color));
            Play.Wait(6); // fever runs past a difficulty change and ends
            Assert.False(Singleton<IngameController>.Instance.CurrCharacter.IsFeverMode);
            // After fever the background must match some skin other than yellow and dark.
            Assert.Contains(skins.Where(s => s.Key != ColorType.Yellow && s.Key != ColorType.Dark), s => Near(s.Value.colorsDictionary[SkinKeys.IngameBg], bg.color));
            var afterFever = bg.color;
            Singleton<SkinManager>.Instance.SetNextColor(); // outside fever the next colour shows at once
            Play.Wait(0.5f);
            Assert.False(Near(afterFever, bg.color));

            Play.Start();
            // Ball 3 is added to the owned list so the store lets it be chosen; the check below
            // expects sprite 3 on the character body.
            User.ballIdList.Add(3); // owned ball 3
            Assert.True(Play.Click("BoomStore"));
            Play.Wait(1);
            Assert.True(Play.Click("BallCell", 4));
            Play.Key(KeyCode.Escape);
            Play.Wait(1);
            Assert.Equal(SdbInstance<CommonSetting>.Get().skinSprites[3], Singleton<IngameController>.Instance.CurrCharacter.transform.Find("Body").GetComponent<SpriteRenderer>().sprite);
        }

        [Fact]
        public void SavedDataSurvivesRestart()
        {
            Play.Start();
            PlayToResult(tutorial: true);
            Assert.True(Play.Click("Home"));
            Play.Wait(1);
            Assert.True(Play.Click("GemShop"));
            Play.Wait(1);
            UnityPurchasing.ApproveNextPurchaseForTest();
            // Per the note this buys the 550-gem pack; after a random skin the balance is expected
            // to be 450.
            Assert.True(Play.Click("Buy", 3)); // 550 gems
            Play.Key(KeyCode.Escape);
            Play.Wait(1);
            Assert.True(Play.Click("BoomStore"));
            Play.Wait(1);
            Assert.True(Play.Click("GetRandomSkin"));
            Play.Wait(2);
            Assert.True(Play.Click("Use"));
            Play.Key(KeyCode.Escape);
            Play.Wait(1);
            Assert.True(Play.Click("Setting"));
            Play.Wait(1);
            // Toggles background music off, so the saved flag below is false.
            Assert.True(Play.Click("Bgm"));
            Assert.True(Play.Click("SettingClose"));
            var before = (User.gems, User.bestScore, User.ballUsingId, User.isBgmOn);
            // The gem count and music flag are checked exactly, while best score and chosen ball
            // only need to be above zero.
            Assert.Equal((450, true, false), (before.gems, before.bestScore > 0 && before.ballUsingId > 0, before.isBgmOn));

            // The restart reloads saved data, so all four fields must equal the tuple taken
            // before.
            Play.Start(restart: true);
            Assert.Equal(before, (User.gems, User.bestScore, User.ballUsingId, User.isBgmOn));
            Assert.Equal("Best " + before.bestScore, Play.TextOf("BestText"));
        }
    }
}
