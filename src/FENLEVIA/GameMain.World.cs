/*
 * Builds the managers, effect prefabs and game world. BuildManagers adds each manager under this
 * object and fills the EffectDictionary; BuildWorld makes the camera, IngameController, background
 * and the map's first curve point, then builds the obstacle, item and character prefabs under
 * _prefabRoot. _bgParticle and _bgGradient are set here and read later by BuildScenes.
 */
using System.Linq;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using FENLEVIA.Data;
using FENLEVIA.Effect;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Ingame;
using LineBomb.Sound;
using MPGamePackage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    public partial class GameMain
    {
        /// <summary>
        /// Also sets the map line's width and the lower tip of the BothSmallSpike shape.
        /// </summary>
        private const float LineWidth = 0.3f; // 공이 달리는 선의 두께
        /// <summary>
        /// Set in BuildWorld and handed to the IngameController and to every scene except InGame.
        /// </summary>
        private ParticleSystem _bgParticle; // 타이틀과 씬들이 같이 쓰는 배경
        /// <summary>
        /// Parent of the side gradients that BuildScenes adds.
        /// </summary>
        private Transform _bgGradient;

        private void BuildManagers()
        {
            // Added first; its Awake reads CommonSetting and PlayerPrefs when the component
            // becomes active.
            Add<GameDataManager>("GameDataManager", transform);

            var sound = Add<SoundManager>("SoundManager", transform);
            // Two AudioSources share one object: the looping one is handed over for music, the
            // second for sound effects.
            var bgm = sound.gameObject.AddComponent<AudioSource>();
            bgm.loop = true;
            Set(sound, "_bgmSource", bgm);
            Set(sound, "_effSource", sound.gameObject.AddComponent<AudioSource>());

            Add<AdManager>("AdManager", transform);

            var billing = Add<BillingManager>("BillingManager", transform);
            billing.consumableProductsID = new[] { "gem1", "gem2", "gem3", "gem4" };
            billing.nonConsumableProductsID = new[] { "remove_ad" };
            // The billing listener is a component on the same object as the manager.
            billing.billingListener = billing.gameObject.AddComponent<BillingListener>();

            Add<BackKeyManager>("BackKeyManager", transform);
            Add<SkinManager>("SkinManager", transform);

            // 이펙트 프리팹: 파티클 + 재생 시간
            var effects = new EffectDictionary();
            GameObject Effect(EffectType type, float duration)
            {
                var prefab = Make(type.ToString(), _prefabRoot, typeof(ParticleSystem));
                effects[type] = new EffectInfo { prefab = prefab, duration = duration };
                return prefab;
            }
            Effect(EffectType.GemItem, 0.5f);
            Effect(EffectType.CrashEffect, 0.3f);
            Effect(EffectType.CrashParticle, 0.6f);
            Effect(EffectType.CharacterExplodeParticle, 1f);
            Effect(EffectType.LineExplodeParticle, 1f);
            Effect(EffectType.ClearStageParticle, 1.5f);
            // The text effect prefab gets a TextEffect and a TextMeshProUGUI child, which lets
            // EffectManager.FireTextParticle find an ITextEffect in it.
            var textEffect = Effect(EffectType.TextEffect, 0.8f).AddComponent<TextEffect>();
            Set(textEffect, "_text", AddUi<TextMeshProUGUI>("GemCount", textEffect.transform));
            // The dictionary is handed to EffectManager only after every entry is added.
            Set(Add<EffectManager>("EffectManager", transform), "_effectDictionary", effects);

            Add<GameServiceManager>("GameServiceManager", transform);
            Add<NotificationManager>("NotificationManager", transform);
            Add<CrossPromotionManager_new>("CrossPromotionManager", transform);
        }

        private void BuildWorld()
        {
            // 카메라와 배경
            var cam = Make("Main Camera", transform, typeof(Camera), typeof(CameraTracking));
            // The tag lets Camera.main find this camera in BuildScenes.
            cam.tag = "MainCamera";
            // An orthographic size of 8 shows 16 world units vertically; at z = -10 the camera
            // looks toward the z = 0 plane.
            cam.GetComponent<Camera>().orthographicSize = 8f;
            cam.transform.position = new Vector3(0f, 0f, -10f);

            var ingame = Add<IngameController>("IngameController", transform);
            Set(ingame, "_cameraTracking", cam.GetComponent<CameraTracking>());
            // Background, particles and gradient are children of the camera, so they move with it.
            SkinColor(Add<SpriteRenderer>("Bg", cam.transform), SkinKeys.IngameBg);
            _bgParticle = SkinColor(Add<ParticleSystem>("BgParticle", cam.transform), SkinKeys.IngameBgParticle);
            Set(ingame, "_bgParticleSystem", _bgParticle);
            _bgGradient = Make("BgGradient", cam.transform).transform;
            Set(ingame, "_bgGradient", _bgGradient.gameObject);
            // The debug panel starts hidden and ignores input: alpha 0, not interactable and not
            // blocking raycasts.
            var debug = Ui("Debug", ingame.transform).gameObject.AddComponent<CanvasGroup>();
            debug.alpha = 0f;
            debug.interactable = debug.blocksRaycasts = false;
            Set(ingame, "_debugText", MakeText("DebugText", debug.transform));

            // 맵: 원점에서 위로 향하는 첫 포인트 하나
            var map = Make("Map", transform, typeof(BGCurve), typeof(BGCcMath), typeof(LineRenderer)).AddComponent<Map>();
            var curve = map.GetComponent<BGCurve>();
            // Handles (0, -3) and (0, 3) are 3 units long and mirror each other, so the curve
            // passes straight upward through the origin.
            curve.AddPoint(new BGCurvePoint(curve, Vector3.zero, BGCurvePoint.ControlTypeEnum.BezierSymmetrical, new Vector3(0f, -3f), new Vector3(0f, 3f)));
            var line = map.GetComponent<LineRenderer>();
            line.startWidth = line.endWidth = LineWidth;
            Set(map, "_bgCurve", curve);
            Set(map, "_lineRenderer", line);
            // Ratio value 0.5 handed to the map.
            Set(map, "_newMapGenRatio", 0.5f);
            Set(Add<MapGenerator>("MapGenerator", transform), "_map", map);

            // Obstacles, then items, then the character, each a prefab under _prefabRoot.
            BuildObstacles();
            BuildItems();
            BuildCharacter();
        }

        // 장애물 프리팹: 루트(ObstacleBase) > Graphic > Sprite(SpriteRenderer + 트리거 PolygonCollider2D). 모양은 선 위(+y)에 놓입니다.
        private void BuildObstacles()
        {
            var manager = Add<ObstacleManager>("ObstacleManager", transform);
            var factory = Add<ObstacleFactory>("ObstacleFactory", manager.transform);
            Set(manager, "_obstacleFactory", factory);

            var obstacles = new ObstacleDictionary();
            // The first shape becomes the collider's points, and every shape is kept in
            // pointsArrayList as an ObstacleCollInfo; the tag goes on the Sprite child that holds
            // the collider.
            void Obstacle<T>(ObstacleType type, string tag, params Vector2[][] shapes) where T : ObstacleBase
            {
                var obstacle = Make(type.ToString(), _prefabRoot).AddComponent<T>();
                var graphic = Make("Graphic", obstacle.transform).transform;
                var sprite = Make("Sprite", graphic, typeof(SpriteRenderer), typeof(PolygonCollider2D));
                sprite.tag = tag;
                var collider = sprite.GetComponent<PolygonCollider2D>();
                collider.isTrigger = true;
                collider.points = shapes[0];
                obstacle.obstacleType = type;
                obstacle.pointsArrayList = shapes.Select(points => new ObstacleCollInfo(points)).ToList();
                Set(obstacle, "_graphicSpriteRenderer", sprite.GetComponent<SpriteRenderer>());
                Set(obstacle, "_polygonCollider2D", collider);
                Set(obstacle, "_graphicTrs", graphic);
                Set(obstacle, "_offsetYRandomRange", new Vector2(0.1f, 0.1f)); // 선에 붙어서 (오프셋 0)
                obstacles[type] = obstacle;
            }
            // A triangle with its base on y = 0 and apex at (0, h); Spike(0.5, 0.4) gives (-0.25,
            // 0), (0.25, 0), (0, 0.4).
            Vector2[] Spike(float w, float h) => new[] { new Vector2(-w / 2, 0f), new Vector2(w / 2, 0f), new Vector2(0f, h) };
            // A rectangle from y to y + h, centred on x = 0; Box(1.5, 0.3, -0.15) spans y -0.15 to
            // 0.15.
            Vector2[] Box(float w, float h, float y) => new[] { new Vector2(-w / 2, y), new Vector2(w / 2, y), new Vector2(w / 2, y + h), new Vector2(-w / 2, y + h) };

            // Two shapes, 0.5 by 0.4 and 0.6 by 0.5; the smaller one sets the collider.
            Obstacle<ObstacleBase>(ObstacleType.SmallSpike, "Obstacle", Spike(0.5f, 0.4f), Spike(0.6f, 0.5f));
            Obstacle<MovingSpike>(ObstacleType.SmallMovingSpike, "Obstacle", Spike(0.5f, 0.4f), Spike(0.6f, 0.5f));
            Obstacle<ObstacleBase>(ObstacleType.BigSpike, "Obstacle", Spike(1.2f, 0.8f), Spike(1.5f, 1f));
            // 선 양쪽의 가시 (선 위 표면에 놓이므로 반대쪽 끝은 -LineWidth - 0.4)
            Obstacle<ObstacleBase>(ObstacleType.BothSmallSpike, "Obstacle", new[] { new Vector2(0f, 0.4f), new Vector2(0.25f, -LineWidth / 2), new Vector2(0f, -LineWidth - 0.4f), new Vector2(-0.25f, -LineWidth / 2) });
            Obstacle<ObstacleBase>(ObstacleType.ThinSpike, "Obstacle", Spike(0.3f, 1f));
            // Eight points on a circle of radius 0.4 centred at (0, 0.4): i = 0 gives (0.4, 0.4),
            // i = 2 gives (0, 0.8), i = 6 gives (0, 0), so the circle touches the line.
            Obstacle<ObstacleBase>(ObstacleType.CircleSpike, "Obstacle", Enumerable.Range(0, 8).Select(i => new Vector2(0.4f * Mathf.Cos(i * Mathf.PI / 4), 0.4f + 0.4f * Mathf.Sin(i * Mathf.PI / 4))).ToArray());
            // Tagged "Hole", unlike every other obstacle, which is tagged "Obstacle".
            Obstacle<HoleSpike>(ObstacleType.HoleSpike, "Hole", Box(1.5f, 0.3f, -0.15f)); // 선 중심에 놓입니다
            // A 0.6 by 1.2 box standing on y = 0.
            Obstacle<FlagObstacle>(ObstacleType.FlagSpike, "Obstacle", Box(0.6f, 1.2f, 0f));
            Set(factory, "_obstacleDictionary", obstacles);
        }

        // 아이템 프리팹: 트리거 CircleCollider2D, 흔들리는 스프라이트, 파티클 두 개와 애니메이터
        private void BuildItems()
        {
            var items = new ItemDictionary();
            // The trigger collider, radius 0.6, is on the root, and the prefab is named after the
            // type, e.g. "GemItem".
            void Item<T>(ItemType type, string sprite) where T : ItemBase
            {
                var root = Make(type + "Item", _prefabRoot, typeof(CircleCollider2D));
                var collider = root.GetComponent<CircleCollider2D>();
                collider.isTrigger = true;
                collider.radius = 0.6f;
                var item = root.AddComponent<T>();
                item.itemType = type;
                var renderer = Add<SpriteRenderer>("Sprite", root.transform);
                renderer.sprite = LoadSprite(sprite);
                Set(item, "_renderer", renderer);
                Set(item, "_itemParticles", new[] { Make("Particle0", root.transform).transform, Make("Particle1", root.transform).transform });
                // An Animator with an "ItemParticle" clip and no events.
                Set(item, "_itemAnimator", MakeAnimator(root, ("ItemParticle", 1f, null)));
                items[type] = item;
            }
            Item<GemItem>(ItemType.Gem, "Sprites/Gem");
            Item<FeverItem>(ItemType.Fever, "Sprites/Fever");
            Set(Add<ItemManager>("ItemManager", transform), "_itemDictionary", items);
        }

        // 공 프리팹: Rigidbody2D 가 있는 쪽이라 장애물과 아이템의 트리거를 받습니다.
        private void BuildCharacter()
        {
            // The Rigidbody2D is kinematic, so forces and gravity don't move the ball.
            var ch = Make("Character", _prefabRoot, typeof(Rigidbody2D), typeof(CircleCollider2D)).AddComponent<Character>();
            ch.GetComponent<Rigidbody2D>().isKinematic = true;
            var collider = ch.GetComponent<CircleCollider2D>();
            collider.radius = 0.25f;
            var body = Add<SpriteRenderer>("Body", ch.transform);
            // Starts with the Ball_0 sprite.
            body.sprite = LoadSprite("Sprites/Balls/Ball_0");
            var glow = Add<SpriteRenderer>("Glow", ch.transform);
            glow.sprite = LoadSprite("Sprites/Glow");
            // Glow, high glow and fever trail start off; the shadow trail is the only one active.
            glow.enabled = false;
            var highGlow = Make("HighGlow", ch.transform);
            highGlow.SetActive(false);
            var feverTrail = Add<TrailRenderer>("FeverTrail", ch.transform);
            feverTrail.enabled = false;
            var shadowTrail = Add<TrailRenderer>("ShadowTrail", ch.transform);
            // The shadow trail lasts 0.3 s.
            shadowTrail.time = 0.3f;

            Set(ch, "_constantSpeed", 7f);
            Set(ch, "_jumpPower", 3f);      // 점프 위치 아이템(선 위 3)에 닿는 높이
            Set(ch, "_jumpDistance", 3f);
            Set(ch, "_inputThreshold", 0.7f);
            Set(ch, "_charCollider", collider);
            Set(ch, "_bodyRenderer", body);
            Set(ch, "_glowSpriteRenderer", glow);
            Set(ch, "_highGlowEffect", highGlow);
            Set(ch, "_feverTrailRenderer", feverTrail);
            Set(ch, "_shadowTrailRenderer", shadowTrail);
            Set(ch, "_feverParticleSystem", Add<ParticleSystem>("FeverParticle", ch.transform));
            Set(ch, "_normalParticleSystem", Add<ParticleSystem>("NormalParticle", ch.transform));

            // The factory gets the character prefab and spawns under its own transform.
            var factory = Add<CharacterFactory>("CharacterFactory", transform);
            Set(factory, "_characterPrefab", ch);
            Set(factory, "_spawnParentTrs", factory.transform);
        }
    }
}
