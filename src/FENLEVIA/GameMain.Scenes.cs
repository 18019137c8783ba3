/*
 * Builds the GameSceneManager and one scene per SceneType, each with a SectionDictionary for its
 * sections, plus the grid cell prefabs under _prefabRoot and the cross-promotion banner and
 * interstitial. It reads _bgParticle, _bgGradient, the main camera and the IngameController, all
 * made in BuildWorld, so BuildWorld has to run first; otherwise the scenes get a null background
 * and Camera.main finds no camera.
 */
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.BoomThrow.UI;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using LineBomb.Ingame;
using MPGamePackage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    public partial class GameMain
    {
        // 씬 매니저, 씬과 섹션, 셀 프리팹, 크로스 프로모션
        private void BuildScenes()
        {
            var sceneManager = AddUi<GameSceneManager>("GameSceneManager", _canvas);
            var scenes = new SceneDictionary();
            Set(sceneManager, "_sceneDictionary", scenes);

            // The controller is given the ingame section further down.
            var controller = Singleton<IngameController>.Instance;
            // Mid-grey shared by locked challenge cells, locked ball cells and the disabled
            // free-gem button.
            var lockColor = new Color(0.5f, 0.5f, 0.5f, 1f);

            // Every scene except InGame gets the shared background particle; the section
            // dictionary is returned through out so the caller can register sections, and callers
            // that pass out _ leave it empty.
            T NewScene<T>(string name, SceneType type, out SectionDictionary sections) where T : SceneBase
            {
                var scene = AddUi<T>(name, sceneManager.transform);
                Set(scene, "_sectionDictionary", sections = new SectionDictionary());
                if (type != SceneType.InGame)
                    Set(scene, "_bgParticleSystem", _bgParticle);
                scenes[type] = scene;
                return scene;
            }

            // Scales to 1.15 on x and y (z stays 1) over 0.5 s and back, endlessly; autoPlay and
            // autoKill are off, so the tween waits for its owner to start it and survives after
            // stopping.
            DOTweenAnimation Pulse(GameObject go)
            {
                var ani = go.AddComponent<DOTweenAnimation>();
                ani.animationType = DOTweenAnimation.AnimationType.Scale;
                ani.endValueV3 = new Vector3(1.15f, 1.15f, 1f);
                ani.duration = 0.5f;
                ani.loops = -1;
                ani.loopType = LoopType.Yoyo;
                ani.autoPlay = ani.autoKill = false;
                return ani;
            }

            // 셀 프리팹: 루트에 셀 컴포넌트, 첫 자식이 views
            (RectTransform root, RectTransform views) CellPrefab(string name)
            {
                // The root is placed under _prefabRoot so it serves as a prefab and is not part of
                // any scene.
                var root = Ui(name, _prefabRoot);
                return (root, Ui("Views", root));
            }

            // Creates the scroll view's Content child and replaces its whole _Params with one that
            // names that content and the cell prefab; the content is returned so the view can also
            // keep it in its own field.
            RectTransform Grid<TVH>(GridAdapter<GridParams, TVH> view, RectTransform cellPrefab) where TVH : CellViewsHolder, new()
            {
                var content = Ui("Content", view.transform);
                view._Params = new GridParams { content = content, cellPrefab = cellPrefab };
                return content;
            }

            // 타이틀
            var title = NewScene<TitleScene>("Title", SceneType.Title, out _);
            var t = title.transform;
            Set(title, "_bestText", MakeText("BestText", t));
            Set(title, "_stageText", MakeText("StageText", t));
            MakeButton("TapToPlay", t, title.OnPressedTapToPlay);
            MakeButton("Stage", t, title.OnPressedStageButton);
            var boomStore = MakeButton("BoomStore", t, title.OnPressedBoomStore);
            MakeButton("GemShop", t, title.OnPressedGemShopButton);
            MakeButton("Setting", t, title.OnPressedSettingButton);
            MakeButton("Ranking", t, title.OnPressedRankingButton);
            // The notification dot is a child of the BoomStore button and pulses through Pulse.
            var noti = AddUi<Image>("Noti", boomStore.transform).gameObject;
            Set(title, "_notiAnimation", Pulse(noti));

            // Camera.main finds the camera BuildWorld tagged "MainCamera"; the home gradient is
            // parented to it.
            Set(title, "_homeGradient", Add<SpriteRenderer>("HomeGradient", Camera.main.transform));
            // Two side gradients under the background gradient object, both using the same sprite,
            // each with a SkinSpriteObject.
            var gradients = new SpriteRenderer[2];
            for (var i = 0; i < gradients.Length; i++)
            {
                gradients[i] = Add<SpriteRenderer>("SideGradient" + i, _bgGradient);
                gradients[i].sprite = LoadSprite("Sprites/SideGradient");
                gradients[i].gameObject.AddComponent<SkinSpriteObject>();
            }
            Set(title, "_gradients", gradients);

            // 크로스 프로모션: 배너와 전면(비활성으로 시작, 화면을 덮는 배경 위에 내용)
            var banner = AddUi<CrossBanner>("CrossBannerArea", t);
            var bannerButton = AddUi<Button>("CrossBanner", banner.transform);
            Set(banner, "button", bannerButton);
            Set(banner, "bg", bannerButton.gameObject.AddComponent<Image>());
            Set(banner, "appIcon", AddUi<Image>("AppIcon", banner.transform));

            var inter = AddUi<CrossIntersitial>("CrossInter", t);
            inter.gameObject.SetActive(false);
            // The cover is added before the interstitial's buttons, so it draws beneath them.
            ScreenCover("CrossDimming", inter.transform);
            var interOpen = MakeButton("CrossOpen", inter.transform, inter.OnPressedIntersitial);
            var interPlay = AddUi<Image>("CrossPlay", interOpen.transform);
            var interClose = MakeButton("CrossClose", inter.transform, inter.OnPressedCloseButton);
            // MakeButton's result carries an Image, so each button's own image is handed over
            // directly.
            Set(inter, "closeImg", interClose.GetComponent<Image>());
            Set(inter, "contentImg", interOpen.GetComponent<Image>());
            Set(inter, "playImg", interPlay);
            Set(inter, "playAni", Pulse(interPlay.gameObject));
            Set(title, "_crossInter", inter);

            // The manager receives the same banner and interstitial as the title scene, so both
            // refer to one set of objects.
            var cross = Singleton<CrossPromotionManager_new>.Instance;
            Set(cross, "_crossBanner", banner);
            Set(cross, "_crossInter", inter);

            // 인게임
            var ingameScene = NewScene<IngameScene>("InGame", SceneType.InGame, out var ingameSections);
            // The blur is a CanvasRootObject, so the scene can fade it with SetActiveCanvasGroup.
            Set(ingameScene, "_blurObject", AddUi<CanvasRootObject>("Blur", ingameScene.transform));
            var ingame = AddUi<IngameSection>("Ingame", ingameScene.transform);
            // Registered under the key "Ingame".
            ingameSections["Ingame"] = ingame;
            Set(ingame, "_scoreText", SkinColor(AddUi<TextMeshProUGUI>("Score", ingame.transform), SkinKeys.IngameScoreText));
            // The shadow text gets no skin colour, unlike the score above it.
            Set(ingame, "_scoreTextShadow", AddUi<TextMeshProUGUI>("ScoreShadow", ingame.transform));
            Set(ingame, "_stageText", SkinColor(AddUi<TextMeshProUGUI>("TopText", ingame.transform), SkinKeys.IngamePhraseText));
            var controls = Ui("Controls", ingame.transform);
            // The controls' parent GameObject is handed over, so the Left and Right buttons are
            // shown or hidden together.
            Set(ingame, "_gameControlButtonParnet", controls.gameObject);
            // Each icon is a child of its button.
            Set(ingame, "_leftIcon", AddUi<Image>("LeftIcon", MakeButton("Left", controls, ingame.OnPressedLeftKey).transform));
            Set(ingame, "_rightIcon", AddUi<Image>("RightIcon", MakeButton("Right", controls, ingame.OnPressedRightKey).transform));
            Set(ingame, "_pauseButton", MakeButton("Pause", ingame.transform, ingame.OnPressedPauseButton).gameObject);
            Set(controller, "_ingameSection", ingame);

            // 스테이지 목록
            var challenge = NewScene<ChallengeScene>("Challenge", SceneType.Challenge, out _);
            var challengeView = AddUi<ChallengeScrollView>("ChallengeScrollView", challenge.transform);
            var challengeCell = CellPrefab("ChallengeCell");
            // ChallengeCell takes its parts through public fields, so they are assigned directly
            // instead of through Set.
            var cCell = challengeCell.root.gameObject.AddComponent<ChallengeCell>();
            cCell.button = MakeButton("StageCell", challengeCell.views, cCell.OnPressedChallengingButtonCell);
            // The circle background is the button's own Image; the challenging background and lock
            // icon sit inside the button.
            cCell.circleBg = cCell.button.GetComponent<Image>();
            cCell.challengingCircleBg = AddUi<Image>("ChallengingBg", cCell.button.transform);
            cCell.lockImage = AddUi<Image>("Lock", cCell.button.transform);
            cCell.challengeIdxText = MakeText("StageNumber", cCell.button.transform);
            cCell.lockColor = lockColor;
            cCell.openColor = Color.white;
            // Grid returns the content object, which the scroll view also keeps as _contentTrs.
            Set(challengeView, "_contentTrs", Grid(challengeView, challengeCell.root));
            Set(challenge, "_challengeScrollView", challengeView);
            MakeButton("Back", challenge.transform, challenge.OnPressedBackKey);

            // 공 상점: 목록과 뽑기
            var ballStore = NewScene<BallStoreScene>("BallStore", SceneType.BallStore, out var ballSections);
            var ballList = AddUi<BallListSection>("BallList", ballStore.transform);
            var ballView = AddUi<BallScrollView>("BallScrollView", ballList.transform);
            var ballCell = CellPrefab("BallSkinCell");
            var bCell = ballCell.root.gameObject.AddComponent<BallSkinCell>();
            bCell.button = MakeButton("BallCell", ballCell.views, bCell.OnPressedCellButton);
            bCell.circleBg = bCell.button.GetComponent<Image>();
            bCell.usingCircleBg = AddUi<Image>("UsingBg", bCell.button.transform);
            bCell.skinImage = AddUi<Image>("Skin", bCell.button.transform);
            bCell.checkIcon = AddUi<Image>("Check", bCell.button.transform).gameObject;
            bCell.lockColor = lockColor;
            bCell.openColor = Color.white;
            Set(ballView, "contentTrs", Grid(ballView, ballCell.root));
            Set(ballList, "_boomScrollVeiw", ballView);
            var randomButton = MakeButton("GetRandomSkin", ballList.transform, ballList.OnPressedGetRandomSkinButton);
            // The dice price text is a child of the random-skin button.
            Set(ballList, "_dicePriceText", MakeText("DicePrice", randomButton.transform));
            var ballGet = AddUi<BallGetSection>("BallGet", ballStore.transform);
            // The ball-get section's "In" clip has one event, OnEndedSectionAnimation at 0.9.
            Set(ballGet, "sectionAnimator", MakeAnimator(ballGet.gameObject, ("In", 1f, new[] { (0.9f, "OnEndedSectionAnimation") })));
            MakeButton("Back", ballStore.transform, ballStore.OnPressedBackKey); // 뽑기 섹션이면 섹션으로 넘긴다
            // Both sections are registered only after both have been built.
            ballSections["BallList"] = ballList;
            ballSections["BallGet"] = ballGet;

            // 보석 상점
            var gemStore = NewScene<GemStoreScene>("GemStore", SceneType.GemStore, out _);
            Set(gemStore, "_titleText", MakeText("StoreTitle", gemStore.transform));
            var storeList = AddUi<StoreList>("StoreList", gemStore.transform);
            // The store cell is built once under _prefabRoot and handed to StoreList as its cell
            // prefab; it is not a grid cell.
            var storeCell = AddUi<StoreCell>("StoreCell", _prefabRoot);
            Set(storeCell, "_cellIcon", AddUi<Image>("Icon", storeCell.transform));
            Set(storeCell, "_cellProductName", MakeText("ProductName", storeCell.transform));
            Set(storeCell, "_cellPriceText", MakeText("Price", storeCell.transform));
            // The coin icon array holds one sprite.
            Set(storeCell, "_coinIconSprite", new[] { LoadSprite("Sprites/Gem") });
            Set(storeCell, "_removeIconSprite", LoadSprite("Sprites/RemoveAd"));
            MakeButton("Buy", storeCell.transform, storeCell.OnPressedBuyButton);
            Set(storeList, "_storeCellPrefab", storeCell);
            Set(storeList, "_eachSizeY", 200f);
            Set(storeList, "_iosRestoreButton", MakeButton("Restore", storeList.transform, storeList.OnPressedRestroeButton).transform);
            var freeGem = AddUi<StoreFreeGemButton>("FreeGemArea", storeList.transform);
            var freeButton = MakeButton("FreeGem", freeGem.transform, freeGem.OnPressedCoinButton);
            Set(freeGem, "_freeAdText", MakeText("FreeGemText", freeButton.transform, "Free XX Gems"));
            Set(freeGem, "_button", freeButton);
            Set(freeGem, "_buttonBg", freeButton.GetComponent<Image>());
            // The free-gem button uses white when enabled and the shared lock grey when disabled.
            Set(freeGem, "_enableColor", Color.white);
            Set(freeGem, "_disableColor", lockColor);
            Set(freeGem, "_rectTrs", freeGem.transform);
            Set(storeList, "_storeFreeGem", freeGem);
            Set(gemStore, "_storeList", storeList);
            MakeButton("Back", gemStore.transform, gemStore.OnPressedBackKey);

        }
    }
}
