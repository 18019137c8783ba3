/*
 * Builds the popup layer in code. The PopupManager sits under the canvas, each popup is a child of
 * it registered in one PopupDictionary under its PopupType, and every private field a popup or
 * area needs is handed over by name through Set. The result popup's banners, score areas and
 * bottom buttons are built in BuildResultPopup, and the top bar is added to the canvas last.
 */
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    public partial class GameMain
    {
        private void BuildPopups()
        {
            // Popups become children of the manager in creation order, and later UI siblings draw
            // on top, so the all-clear popup draws above the others.
            var manager = AddUi<PopupManager>("PopupManager", _canvas);
            var popups = new PopupDictionary();
            // The dictionary is handed over while still empty; the Popup helper below fills it.
            Set(manager, "_popupDictionary", popups);
            // Created before any popup, so the dimming cover is the first child and draws beneath
            // them.
            Set(manager, "_dimmingImage", ScreenCover("Dimming", manager.transform));

            // Each popup gets a CanvasGroup, its show type and an entry under its PopupType before
            // the caller adds its children.
            T Popup<T>(PopupType type, PopupShowType showType) where T : PopupBase
            {
                var popup = AddUi<T>(typeof(T).Name, manager.transform);
                popup.gameObject.AddComponent<CanvasGroup>();
                popup.popupShowType = showType;
                popups[type] = popup;
                return popup;
            }

            // The CanvasGroup is added up front, so CanvasRootObject.FindCanvasGroup finds it
            // instead of adding one when the root is first toggled.
            T Root<T>(string name, Transform parent) where T : CanvasRootObject
            {
                var root = AddUi<T>(name, parent);
                root.gameObject.AddComponent<CanvasGroup>();
                return root;
            }

            // 설정
            var setting = Popup<SettingPopup>(PopupType.SettingPopup, PopupShowType.ScaleUp);
            Set(setting, "_bgmToggle", MakeToggle("Bgm", setting.transform, setting.OnChangedBgmToggle));
            Set(setting, "_sfxToggle", MakeToggle("Sfx", setting.transform, setting.OnChangedSoundToggle));
            Set(setting, "_gameVersionText", MakeText("GameVersion", setting.transform));
            // The button's label text is a child of the button and is handed to the popup as well.
            var kevin = MakeButton("Kevin", setting.transform, setting.OnPressedKevin);
            Set(setting, "_kevinText", MakeText("KevinText", kevin.transform, "Kevin"));
            // The popup receives a normal text colour (white) and a highlight colour (yellow).
            Set(setting, "_textOriColor", Color.white);
            Set(setting, "_specialColor", Color.yellow);
            MakeButton("SettingClose", setting.transform, setting.OnPressedCloseButton);

            // 새 공
            var ballGet = Popup<BallGetPopup>(PopupType.BallGetPopup, PopupShowType.ScaleUp);
            Set(ballGet, "_ballImage", AddUi<Image>("NewBallImage", ballGet.transform));
            Set(ballGet, "_ballNameText", MakeText("NewBallName", ballGet.transform));
            MakeButton("Use", ballGet.transform, ballGet.OnPressedUseButton);
            MakeButton("BallGetClose", ballGet.transform, ballGet.OnPressedCloseButton);

            // The loading popup gets no children and no show effect.
            Popup<LoadingPopup>(PopupType.LoadingPoupup, PopupShowType.None);

            // 이어하기
            var cont = Popup<ContinuePopup>(PopupType.ContinuePopup, PopupShowType.ScaleUp);
            // SkinColor returns the type it is given, which lets it wrap a creation call inline,
            // as on the lines below.
            SkinColor(AddUi<Image>("ContinueBg", cont.transform), SkinKeys.ContinueBg);
            Set(cont, "_timeText", MakeText("ContinueTime", cont.transform));
            Set(cont, "_priceText", MakeText("ContinuePrice", cont.transform));
            Set(cont, "_videoButton", SkinColor(MakeButton("ContinueVideo", cont.transform, cont.OnPressedVideoButton), SkinKeys.ContinueBtnAds));
            SkinColor(MakeButton("Continue", cont.transform, cont.OnPressedContinueButton), SkinKeys.ContinueBtnGems);
            MakeButton("NoThanks", cont.transform, cont.OnPressedCloseButton);

            // The result popup uses PopupShowType.None; its children and Animator come from
            // BuildResultPopup.
            BuildResultPopup(Popup<ResultPopup>(PopupType.ResultPopup, PopupShowType.None));

            // 튜토리얼: 아래의 화면 버튼(Left/Right)을 눌러야 하므로 배경을 깔지 않는다
            var tuto = Popup<TutorialPopup>(PopupType.TutorialPopup, PopupShowType.None);
            tuto.isDimming = false;
            // One pass per hint: i = 0 builds "Jump", i = 1 "Switch", giving field names such as
            // "_jumpRootObj", "_jumpFadeImage" and "_switchIconImage", which must match the
            // popup's field names.
            var tweens = new DOTweenAnimation[2];
            for (var i = 0; i < tweens.Length; i++)
            {
                var key = i == 0 ? "Jump" : "Switch";
                var root = Root<CanvasRootObject>("Tuto" + key, tuto.transform);
                Set(tuto, "_" + key.ToLower() + "RootObj", root);
                Set(tuto, "_" + key.ToLower() + "FadeImage", AddUi<Image>(key + "Fade", root.transform));
                var icon = AddUi<Image>(key + "Icon", root.transform);
                Set(tuto, "_" + key.ToLower() + "IconImage", icon);
                // Each icon shrinks to 0.85 scale over 0.4 s and back; loops = -1 repeats it
                // without end.
                tweens[i] = icon.gameObject.AddComponent<DOTweenAnimation>();
                tweens[i].animationType = DOTweenAnimation.AnimationType.Scale;
                tweens[i].endValueV3 = Vector3.one * 0.85f;
                tweens[i].duration = 0.4f;
                tweens[i].loops = -1;
                tweens[i].loopType = LoopType.Yoyo;
            }
            // Assigned after the loop, once both entries are filled.
            tuto.doTweenAnimations = tweens;
            MakeButton("TutorialClose", tuto.transform, tuto.OnPresseTutorialCloseButton);

            // 일시정지: timeScale 0 이므로 연출 없이
            var pause = Popup<PausePopup>(PopupType.PausePopup, PopupShowType.None);
            MakeButton("Resume", pause.transform, pause.OnPressedResumeButton);
            MakeButton("Home", pause.transform, pause.OnPressedHomeButton);

            // The all-clear popup is the only one here with PopupShowType.Common.
            var allClear = Popup<StageAllClearPopup>(PopupType.StageAllClearPopup, PopupShowType.Common);
            MakeButton("InfiniteMode", allClear.transform, allClear.OnPressedInfiniteMode);
            MakeButton("AllClearClose", allClear.transform, allClear.OnPressedCloseButton);

            // 상단바: 팝업보다 나중에 그려져 이어하기/결과 팝업 위에서도 누를 수 있다
            var topbar = AddUi<CommonTopbar>("Topbar", _canvas);
            var gems = AddUi<GoodsArea>("Gems", topbar.transform);
            Set(gems, "_valueText", MakeText("GemValue", gems.transform));
            MakeButton("GemButton", gems.transform, topbar.OnPressedGemButton);
            // The top bar has a single goods entry: Gems mapped to the area just built.
            Set(topbar, "_goodsDictionary", new GoodsDictionary { { GoodsType.Gems, gems } });
        }

        /// <summary>
        /// Builds the result popup's children: an Animator, a banner area holding one banner per
        /// ResultBannerType, free-mode and stage-mode score areas under one parent, and the bottom
        /// buttons.
        /// </summary>
        private void BuildResultPopup(ResultPopup result)
        {
            var t = result.transform;
            // The Animator gets an "In" clip with two events listed as (time, method):
            // OnStartScoreCount at 0.3, then OnStartCoinAnimation at 0.5.
            MakeAnimator(result.gameObject, ("In", 1f, new[] { (0.3f, "OnStartScoreCount"), (0.5f, "OnStartCoinAnimation") }));
            // MakeAnimator must run first so the Animator exists for this lookup.
            Set(result, "sectionAnimator", result.GetComponent<Animator>());

            // 결과 배너
            var bannerArea = AddUi<ResultBannerArea>("ResultBanners", t);
            var banners = new ResultBannerDictionary();
            Set(bannerArea, "_resultbannerDic", banners);
            Set(result, "_resultBannerArea", bannerArea);

            // Each banner is 640 by 160, gets a CanvasGroup and a button calling its
            // OnPressedBanner, and is registered by type; the transform is returned so callers add
            // children and fetch the typed component back.
            Transform Banner<T>(ResultBannerType type, string name) where T : ResultBannerBase
            {
                var banner = AddUi<T>(name, bannerArea.transform);
                banner.gameObject.AddComponent<CanvasGroup>();
                ((RectTransform)banner.transform).sizeDelta = new Vector2(640f, 160f);
                MakeButton(name + "Banner", banner.transform, banner.OnPressedBanner);
                banners[type] = banner;
                return banner.transform;
            }

            var newBall = Banner<GetNewBallResultBanner>(ResultBannerType.GetNewBall, "GetNewBall");
            Set(newBall.GetComponent<GetNewBallResultBanner>(), "_priceText", MakeText("NewBallPrice", newBall));
            var mp = Banner<MpGemsResultBanner>(ResultBannerType.MpFreeGem, "MpGems");
            var mpBanner = mp.GetComponent<MpGemsResultBanner>();
            Set(mpBanner, "_adFreeReward", MakeText("MpGemsReward", mp));
            Set(mpBanner, "_appNameText", MakeText("MpAppName", mp));
            Set(mpBanner, "_appIconImage", AddUi<Image>("MpAppIcon", mp));
            var adGem = Banner<AdFreeGemResultBanner>(ResultBannerType.AdFreeGem, "AdFreeGem");
            Set(adGem.GetComponent<AdFreeGemResultBanner>(), "_rewardText", MakeText("AdFreeGemReward", adGem));

            // 점수 영역 (두 영역의 부모 위치를 배너 높이에 따라 옮긴다)
            var areas = Ui("ResultAreas", t);
            var free = AddUi<ResultFreeModeArea>("FreeModeArea", areas);
            free.gameObject.AddComponent<CanvasGroup>();
            Set(free, "_scoreText", MakeText("ResultScore", free.transform));
            Set(free, "_bestScoreText", MakeText("ResultBest", free.transform));
            Set(free, "_rewardGemsText", MakeText("ResultGems", free.transform));
            Set(result, "_resultFreeModeArea", free);

            var stage = AddUi<ResultStageModeArea>("StageModeArea", areas);
            stage.gameObject.AddComponent<CanvasGroup>();
            Set(stage, "_stageText", SkinColor(MakeText("ResultStage", stage.transform), SkinKeys.ResultStageText));
            Set(stage, "_progressText", MakeText("ResultProgress", stage.transform));
            Set(stage, "_passOrFailText", MakeText("PassOrFail", stage.transform));
            Set(stage, "_rewardGemsText", MakeText("ResultStageGems", stage.transform));
            Set(stage, "_rewardIcon", AddUi<Image>("RewardIcon", stage.transform));
            // Two particle systems, left and right, are handed over as one array.
            Set(stage, "_pangparae", new[] { Add<ParticleSystem>("PangparaeL", stage.transform), Add<ParticleSystem>("PangparaeR", stage.transform) });
            Set(result, "_resultStageModeArea", stage);

            // 하단 버튼
            var bottom = Ui("BottomButtons", t);
            // The bottom buttons' parent starts 500 units below the popup's centre.
            bottom.localPosition = new Vector3(0f, -500f, 0f);
            Set(result, "_bottomButtonsParent", bottom);

            // Wraps a skinned button in a CanvasRootObject with its own CanvasGroup, so the popup
            // can fade that button in or out with SetActiveCanvasGroup.
            CanvasRootObject RootButton(string name, UnityEngine.Events.UnityAction onClick)
            {
                var root = AddUi<CanvasRootObject>(name + "Root", bottom);
                root.gameObject.AddComponent<CanvasGroup>();
                SkinColor(MakeButton(name, root.transform, onClick), SkinKeys.ResultBtnCell);
                return root;
            }

            var retry = RootButton("Retry", result.OnPressedRetryButton);
            Set(result, "_retryButton", retry);
            // Child 0 of the retry root is the Retry button, the only child added there, so the
            // icon sits inside that button.
            Set(result, "_retryButtonIcon", Ui("RetryIcon", retry.transform.GetChild(0)));
            var next = RootButton("NextStage", result.OnPressedNextStageButton);
            Set(result, "_nextStageButton", next);
            var ranking = SkinColor(MakeButton("Ranking", bottom, result.OnPressedRankingButton), SkinKeys.ResultBtnCell);
            // The array holds, in order, the retry root, the next-stage root and the ranking
            // button; the menu and home buttons are handed over separately.
            Set(result, "_bottomButtons", new[] { retry.transform, next.transform, ranking.transform });
            Set(result, "_menuButton", SkinColor(MakeButton("Menu", bottom, result.OnPressedMenuButton), SkinKeys.ResultBtnCell).transform);
            Set(result, "_homeButton", SkinColor(MakeButton("Home", bottom, result.OnPressedHomeButton), SkinKeys.ResultBtnCell).transform);
        }
    }
}
