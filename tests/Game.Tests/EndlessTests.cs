/*
 * Plays the game through its UI the way a player would, with Play starting the game, clicking
 * named buttons, pressing keys and advancing time, and the assertions read state through Singleton
 * and SdbInstance accessors. The helpers turn map geometry into choices: Side gives which side of
 * the line a point is on, Ahead gives map distance in front of the ball, Dodge plays one frame of
 * avoidance, and Run repeats frames until a condition holds or game time runs out. Every test
 * starts with Play.Start or StartEndless and then checks one feature's score, gems, popups or ball
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UI.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Endless run, jump and switch, items, continue, result popup, tutorial; then IngameController rules.
    public class EndlessTests
    {
        /// <summary>
        /// These are read on every access rather than cached, so after Play.Start(restart: true)
        /// each use sees whatever instance Singleton gives at that moment.
        /// </summary>
        private static IngameController Game => Singleton<IngameController>.Instance;
        private static Character Ball => Game.CurrCharacter;
        private static Map Map => Singleton<MapGenerator>.Instance.Map;
        private static UserInfo User => Singleton<GameDataManager>.Instance.userInfo;
        private static Stack<PopupBase> Popups => Singleton<PopupManager>.Instance.popupStack;
        /// <summary>
        /// Gives an empty string when no popup is open, so the tests use "" to mean that no popup
        /// is shown.
        /// </summary>
        private static string Top => Popups.Count > 0 ? Popups.Peek().name : "";

        // side of the line (+1/-1) a point at that map distance is on
        private static float Side(Vector3 pos, float distance)
        {
            // p is the line point at that distance and t its tangent; the sign of the 2D cross
            // product t × (pos − p) separates the two sides, e.g. t = (1,0), p = (0,0), pos =
            // (0,2) gives 1·2 − 0·0 = 2, so +1.
            var p = Map.BgMath.CalcPositionAndTangentByDistance(distance, out var t);
            return Mathf.Sign(t.x * (pos.y - p.y) - t.y * (pos.x - p.x));
        }

        private static float BallSide => Side(Ball.transform.position, Ball.CharacterDistance);

        /// <summary>
        /// Positive when the object is in front of the ball, negative when behind; e.g. an obstacle
        /// whose closest line point is at 12.5 with the ball at 10 gives 2.5.
        /// </summary>
        private static float Ahead(Component o) => Map.GetDistanceByClosetPosition(o.transform.position) - Ball.CharacterDistance;

        // one frame of a player: jump small spikes and holes, switch away from the big ones
        private static void Dodge()
        {
            // Only a running ball gets input; in any other state, such as a jump or death, the
            // frame is simply waited out.
            if (Ball.CharacterState == CharacterState.Running)
            {
                foreach (var o in Singleton<ObstacleManager>.Instance.obstacleList)
                {
                    var ahead = Ahead(o);
                    // Only obstacles from 0 to 4 units ahead are considered, in list order, and
                    // the first one that calls for an action ends the call before Play.Wait.
                    if (ahead < 0 || ahead > 4) continue;
                    // Hole spikes and spikes on both sides can't be passed by switching, so they
                    // are jumped whatever side they are on.
                    var both = o.obstacleType == ObstacleType.HoleSpike || o.obstacleType == ObstacleType.BothSmallSpike;
                    if (!both && Side(o.transform.position, ahead + Ball.CharacterDistance) != BallSide) continue;
                    // A one-sided obstacle on the ball's side that is not a small spike gets a
                    // side switch as soon as it is within 4 units.
                    if (!both && o.obstacleType != ObstacleType.SmallSpike && o.obstacleType != ObstacleType.SmallMovingSpike)
                    {
                        Play.Click("Left");
                        return;
                    }
                    // Jumpable obstacles get a jump only under 1.8 units ahead; a farther one lets
                    // the loop go on to the next obstacle.
                    if (ahead < 1.8f)
                    {
                        Play.Click("Right");
                        return;
                    }
                }
            }
            Play.Wait(1f / 60f);
        }

        // plays (dodging or not) until the condition holds; false if it never did
        private static bool Run(Func<bool> until, float seconds = 60f, bool dodge = true)
        {
            // The deadline is in game time, and the condition is checked before each frame and
            // once more after the deadline, so a condition that turns true on the last frame still
            // counts.
            for (var end = Time.time + seconds; Time.time < end; )
            {
                if (until()) return true;
                if (dodge) Dodge();
                else Play.Wait(1f / 60f);
            }
            return until();
        }

        // a new player's first endless play, past the tutorial
        private static void StartEndless()
        {
            Play.Start();
            Play.Click("TapToPlay");
            // On a first play the tutorial popup is up by 2 s after the tap, as
            // FirstPlayTutorialAsksJumpThenSwitchAndOnlyOnce checks, so PassTutorial comes after
            // this wait.
            Play.Wait(2);
            Play.PassTutorial();
        }

        // runs into the next obstacle and gives up at the continue popup
        private static void DieToResult()
        {
            // Without dodging the ball meets the next obstacle, and NoThanks turns down the
            // continue, so the result popup must follow within 3 s.
            Assert.True(Run(() => Top == "ContinuePopup", 30, false));
            Assert.True(Play.Click("NoThanks"));
            Assert.True(Run(() => Top == "ResultPopup", 3, false));
            Play.Wait(3);
        }

        [Fact]
        public void EndlessRunGrowsTheMapCountsScoreAndPaysForEachNewStage()
        {
            StartEndless();
            // A different last curve point after the run shows that the map was extended.
            var lastPoint = Map.BgCurve.Points.Last().PositionWorld;
            var gems = 0;
            Assert.True(Run(() =>
            {
                var text = Play.TextOf("TopText");
                // gems keeps the count of the last frame still on stage 1, so the gain checked
                // below is the stage clear reward alone.
                if (text.StartsWith("STAGE ") && text != "STAGE 1") return true;
                gems = Game.GetGems;
                return false;
            }));
            Assert.Equal(gems + SdbInstance<GameSetting>.Get().stageClearRewardGems, Game.GetGems);
            Assert.NotEqual(lastPoint, Map.BgCurve.Points.Last().PositionWorld);
            Assert.NotEmpty(Singleton<ObstacleManager>.Instance.obstacleList);
            Assert.True(Game.Score > 10);
            Assert.Equal(Game.Score.ToString(), Play.TextOf("Score"));

            DieToResult();
            // A new player's first play, so the best score must equal this run's score.
            Assert.Equal(Game.Score, User.bestScore);
        }

        [Fact]
        public void RightJumpsLeftAndKeyASwitchSidesAndAHoleKillsARunningBall()
        {
            StartEndless();
            Assert.True(Play.Click("Right"));
            Assert.Equal(CharacterState.Jumping, Ball.CharacterState);
            Play.Wait(0.5f);
            Assert.Equal(CharacterState.Running, Ball.CharacterState);

            // Left and key A each switch sides, so two switches bring the ball back to the side it
            // started on.
            var side = BallSide;
            Assert.True(Play.Click("Left"));
            Play.Wait(0.5f);
            Assert.Equal(-side, BallSide);
            Play.Key(KeyCode.A);
            Play.Wait(0.5f);
            Assert.Equal(side, BallSide);

            // jumping and switching get the ball past the obstacles up to a hole; running on kills it there
            HoleSpike hole = null;
            // Dodges for up to 120 s until a hole spike is 0 to 3 units ahead; hole is assigned
            // inside the lambda and kept for the checks below.
            Assert.True(Run(() => (hole = Singleton<ObstacleManager>.Instance.obstacleList.OfType<HoleSpike>().FirstOrDefault(h => Ahead(h) > 0 && Ahead(h) < 3)) != null, 120));
            Assert.True(Game.Score > 20);
            Assert.True(Run(() => Ball.CharacterState == CharacterState.Dead, 2, false));
            // The ball must die within 1 unit of that hole, not at some other obstacle.
            Assert.InRange(Ahead(hole), -1f, 1f);
        }

        [Fact]
        public void GemItemsAddGemsAndAFeverItemMakesTheBallUnstoppable()
        {
            StartEndless();
            var got = 0;
            // got holds the previous frame's gems; the run stops at the first frame that gains
            // exactly 3, 5 or 8.
            Assert.True(Run(() =>
            {
                var added = Game.GetGems - got;
                got = Game.GetGems;
                return added == 3 || added == 5 || added == 8;
            }));
            // then goes for a fever item: to its side of the line when no obstacle is on the way there
            Assert.True(Run(() =>
            {
                // Scans every object for the first active fever item 0 to 3 units ahead.
                var fever = Engine.AllObjects.Select(o => o.GetComponent<ItemBase>()).FirstOrDefault(i => i != null && i.itemType == ItemType.Fever && i.gameObject.activeInHierarchy && Ahead(i) > 0 && Ahead(i) < 3);
                // With no such item, side equals BallSide, so the && below stops before
                // Ahead(fever) could be reached with a null item.
                var side = fever == null ? BallSide : Side(fever.transform.position, Ahead(fever) + Ball.CharacterDistance);
                // The switch happens only while running and when no obstacle from 1 unit behind to
                // 1 unit past the item lies on the target side.
                if (side != BallSide && Ball.CharacterState == CharacterState.Running &&
                    !Singleton<ObstacleManager>.Instance.obstacleList.Any(o => Ahead(o) > -1 && Ahead(o) < Ahead(fever) + 1 && Side(o.transform.position, Ahead(o) + Ball.CharacterDistance) == side))
                    Play.Click("Left");
                return Ball.IsFeverMode;
            }));
            // Fever still holds after 4 s without dodging, then ends within 4 more s, and the ball
            // lives through both.
            Play.Wait(4);
            Assert.True(Ball.IsFeverMode);
            Assert.NotEqual(CharacterState.Dead, Ball.CharacterState);
            Assert.True(Run(() => !Ball.IsFeverMode, 4, false));
            Assert.NotEqual(CharacterState.Dead, Ball.CharacterState);
        }

        [Fact]
        public void DeathOffersOneContinueByVideoThenTheNextDeathGoesToTheResult()
        {
            StartEndless();
            Assert.True(Run(() => Top == "ContinuePopup", 30, false));
            Assert.Equal(CharacterState.Dead, Ball.CharacterState);
            // The ads stub rewards and closes a rewarded video inside the show call, so the popup
            // and ball state are checked right after the click.
            Assert.True(Play.Click("ContinueVideo"));
            Assert.Empty(Popups);
            Assert.Equal(CharacterState.Running, Ball.CharacterState);
            var score = Game.Score;
            Play.Wait(1);
            Assert.True(Game.Score > score);

            // the second death comes in a jump made too late at a spike: the ball stays where it died
            Assert.True(Run(() =>
            {
                // A hole spike is jumped at the 1.8 units Dodge uses, while a spike on the ball's
                // side is jumped only inside 0.6 units.
                if (Ball.CharacterState == CharacterState.Running && Singleton<ObstacleManager>.Instance.obstacleList.Any(o => Ahead(o) > 0 &&
                    (o.obstacleType == ObstacleType.HoleSpike ? Ahead(o) < 1.8f : Ahead(o) < 0.6f && Side(o.transform.position, Ahead(o) + Ball.CharacterDistance) == BallSide)))
                    Play.Click("Right");
                return Ball.CharacterState == CharacterState.Dead;
            }, 30, false));
            // After the one continue is used, the first popup within 3 s must be the result, and
            // the ball's distance must be the same as at its death.
            var died = Ball.CharacterDistance;
            Assert.True(Run(() => Top != "", 3, false));
            Assert.Equal("ResultPopup", Top);
            Assert.Equal(died, Ball.CharacterDistance);
        }

        [Fact]
        public void FreeContinueFromTheSettingsLetsEveryDeathContinueWithoutGems()
        {
            Play.Start();
            Play.Click("Setting");
            Assert.True(Play.Click("Kevin"));
            Play.Click("SettingClose");
            Play.Click("TapToPlay");
            Play.Wait(2);
            Play.PassTutorial();
            // Two deaths in a row are each continued with the Continue button.
            for (var death = 0; death < 2; death++)
            {
                Assert.True(Run(() => Top == "ContinuePopup", 30, false));
                Assert.True(Play.Click("Continue"));
                Assert.Equal(CharacterState.Running, Ball.CharacterState);
            }
            // The new player's gems stay at 0, so these continues cost nothing.
            Assert.Equal(0, User.gems);
        }

        // interstitial pacing and the ranking report are in ServiceTests
        [Fact]
        public void ResultShowsScoreBestGemsRetriesGoesHomeAndAsksForReviewOnTheFifthPlay()
        {
            var logs = Play.CaptureLog();
            var reviews = new List<bool>();
            StartEndless();
            var best = 0;
            for (var play = 1; play <= 5; play++)
            {
                // Cleared per play, so each entry only records whether this play's death and
                // result asked for a review.
                logs.Clear();
                DieToResult();
                reviews.Add(logs.Contains("[Review] requested"));
                Assert.Equal(Game.Score.ToString(), Play.TextOf("ResultScore"));
                // The result shows the best score from earlier plays, e.g. runs of 15 then 12 show
                // "Best 0" and then "Best 15"; best is updated only after the check.
                Assert.Equal("Best " + best, Play.TextOf("ResultBest"));
                Assert.Equal(Game.GetGems.ToString(), Play.TextOf("ResultGems"));
                best = Math.Max(best, Game.Score);
                Assert.True(Play.Click(play < 5 ? "Retry" : "Home"));
                Play.Wait(1);
                // Retry (plays 1 to 4) must leave a running game with no popup; Home on the fifth
                // play must not.
                Assert.Equal(play < 5, Game.IsPlaying && Top == "");
            }
            Assert.Equal(new[] { false, false, false, false, true }, reviews);
            Assert.Equal(SceneType.Title, Singleton<GameSceneManager>.Instance.CurrSceneType);
        }

        [Fact]
        public void FirstPlayTutorialAsksJumpThenSwitchAndOnlyOnce()
        {
            Play.Start();
            Play.Click("TapToPlay");
            Play.Wait(2);
            Assert.Equal("TutorialPopup", Top);
            var side = BallSide;
            // During the tutorial, Left does not switch sides and the popup stays.
            Play.Click("Left");
            Play.Wait(2);
            Assert.Equal(side, BallSide);
            Assert.Equal("TutorialPopup", Top);

            Play.Click("Right");
            Assert.Equal(CharacterState.Jumping, Ball.CharacterState);
            Play.Wait(2);
            Play.Click("Left");
            Play.Wait(0.5f);
            Assert.Equal(-side, BallSide);
            // Tutorial moves add no score.
            Assert.Equal(0, Game.Score);
            Play.Wait(2);
            Assert.Empty(Popups);
            Assert.True(User.isPlayedTutorial);

            // On a restart the tutorial is not shown again, and obstacles are there from the
            // start.
            Play.Start(restart: true);
            Play.Click("TapToPlay");
            Play.Wait(2);
            Assert.Empty(Popups);
            Assert.True(Game.IsPlaying);
            Assert.NotEmpty(Singleton<ObstacleManager>.Instance.obstacleList);
        }

        [Fact]
        public void DifficultiesFollowTheStageOrderAndRepeatFromItsRepeatIndex()
        {
            Play.Start();
            Play.Click("TapToPlay");
            Play.Wait(1);
            // obstacle counts per stage group in Sdb/Stage.json: 1 → 6, 2 → 21-24, 3 → 27-30, 4 → 45-48
            Func<int> group = () => GlobalValue.currChallengeMaxObstacleCount switch { 6 => 1, <= 24 => 2, <= 30 => 3, _ => 4 };
            var groups = new List<int> { group() };
            for (var i = 0; i < 10; i++)
            {
                // Calls the difficulty change directly ten times, with no running needed.
                Game.OnDifficultyChanged(false, Ball.CharacterDistance);
                groups.Add(group());
            }
            // After the seventh entry the order starts again at a group 3 entry rather than at the
            // first.
            Assert.Equal(new[] { 1, 2, 2, 3, 3, 4, 4, 3, 3, 4, 4 }, groups);
        }
    }
}
