// The game's two scenes, built in code as the Unity editor would have saved them: scene 0, the
// loading screen, and scene 1, the game, with its managers, world, prefabs, bunnies and screens.
// The game's data (the bunny roster, the shop tiles, the peak rewards, the popups, the animators'
// clip events, the store's catalogue) is set here explicitly; every other unassigned reference
// gets a blank placeholder from SceneKit.FillUnassigned.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using static UnityEngine.Purchasing.IAPButton;
using UnityEngine.UI;
using UnityStandIn;
using static Host.SceneKit;
using BunnyId = BunniesManager.BunnyId;

namespace Host
{
    public static partial class Scenes
    {
        public const string LoadingScene = "Loading";
        public const string GameScene = "Game";

        public static void Register()
        {
            Engine.RegisterScene(LoadingScene, BuildLoading);
            Engine.RegisterScene(GameScene, BuildGame);
            RegisterProducts();
        }

        private static void BuildLoading()
        {
            var loading = Obj("LoadingScreenManager", null, typeof(LoadingScreenManager)).GetComponent<LoadingScreenManager>();
            loading.nextScreen = GameScene;
            // Zero falls back to the code's own 3 seconds.
            loading.screenTime = 0f;
        }

        private static void BuildGame()
        {
            // GameManager comes first: its Awake creates the persistent managers that the other
            // objects' Awake read (BunniesManager reads MonetizationManager's bundle id).
            GameManager gameManager = BuildGameManager();
            Obj("DebugOptions", null, typeof(DebugOptions));
            CameraController camera = BuildCamera();
            PlayerController player = BuildPlayer(out Bunny[] bunnies);
            gameManager.camera = camera;
            gameManager.player = player;
            // The player stands on the first landform's long first platform (the cliff's spans x -30
            // to 0, the first mountain's -32 to -2), a short hop from its starting platform.
            gameManager.playerStartPosition = new Vector3(-6f, 0.471f, 0f);
            camera.bunny = player.gameObject;

            WorldManager world = BuildWorld();
            world.camera = camera.GetComponent<Camera>();
            Obj("PoolManager", null, typeof(PoolManager));
            Obj("TerrainIllustrator", null, typeof(TerrainIllustrator));
            BuildBackgroundMountains();
            var waterfallSound = Obj("WaterfallSFXController", null, typeof(WaterfallSFXController), typeof(AudioSource)).GetComponent<WaterfallSFXController>();
            waterfallSound.audioSource = waterfallSound.GetComponent<AudioSource>();
            Obj("NativeShareManager", null, typeof(NativeShareManager));
            BuildThemeManager();
            BuildScenery(camera);

            Obj("BunniesManager", null, typeof(BunniesManager)).GetComponent<BunniesManager>().bunnies = bunnies;
            BuildPeakRewards();
            Obj("GiftManager", null, typeof(GiftManager));

            BuildUi(bunnies);
            FillUnassigned();
        }

        #region Managers
        private static GameManager BuildGameManager()
        {
            var gameManager = Obj("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
            gameManager.musicManagerPrefab = BuildMusicManagerPrefab();
            gameManager.sfxManagerPrefab = Prefab("SfxManager", typeof(SfxManager));
            gameManager.monetizationManagerPrefab = Prefab("MonetizationManager", typeof(MonetizationManager));
            gameManager.playerDataManagerPrefab = Prefab("PlayerDataManager", typeof(PlayerDataManager));
            gameManager.analyticsManagerPrefab = Prefab("AnalyticsManager", typeof(AnalyticsManager));
            gameManager.pushNotificationManagerPrefab = Prefab("PushNotificationManager", typeof(PushNotificationManager));
            gameManager.localizationDictionaryPrefab = Prefab("LocalizationDictionary", typeof(LocalizationDictionary));
            gameManager.languageManagerPrefab = Prefab("LanguageManager", typeof(LanguageManager));
            gameManager.localizationManagerPrefab = Prefab("LocalizationManager", typeof(LocalizationManager));
            gameManager.googlePlayGamesManagerPrefab = Prefab("GooglePlayGamesManager", typeof(GooglePlayGamesManager));
            // The developer tools ride on the DevTools prefab: the arrow keys change the bunny and
            // C saves screenshots.
            gameManager.devToolsPrefab = Prefab("DevTools", typeof(DevTools), typeof(BunnyChanger), typeof(ScreenshotTaker));
            return gameManager;
        }

        /// <summary>One track per MusicAudioId the game plays.</summary>
        private static GameObject BuildMusicManagerPrefab()
        {
            GameObject prefab = Prefab("MusicManager", typeof(MusicManager));
            var tracks = new List<MusicAudio>();
            foreach (MusicManager.MusicAudioId id in new[] { MusicManager.MusicAudioId.AMBIENCE, MusicManager.MusicAudioId.GAMEMUSIC, MusicManager.MusicAudioId.MENUMUSIC })
            {
                var track = Obj(id.ToString(), prefab.transform, typeof(MusicAudio)).GetComponent<MusicAudio>();
                track.id = id;
                track.audioSource = track.GetComponent<AudioSource>();
                track.audioClips = Array(new AudioClip { name = id.ToString() });
                tracks.Add(track);
            }
            prefab.GetComponent<MusicManager>().musicList = tracks.ToArray();
            return prefab;
        }

        /// <summary>The store's catalogue, as the project's IAP catalog holds it: the ids
        /// MonetizationManager fulfils, under the bundle id, with the prices AnalyticsManager reports.</summary>
        private static void RegisterProducts()
        {
            string prefix = MonetizationManager.VELVEZO_BUNDLE_ID + ".";
            IAPButtonStoreManager store = IAPButtonStoreManager.Instance;
            store.AddProduct(prefix + "carrotpack1", ProductType.Consumable, "$0.99");
            store.AddProduct(prefix + "carrotpack2", ProductType.Consumable, "$6.99");
            store.AddProduct(prefix + "carrotpack3", ProductType.Consumable, "$49.99");
            foreach (int n in new[] { 1, 3, 4, 5, 6, 7, 8, 9, 13, 14, 15, 16, 17, 18, 19 })
                store.AddProduct(prefix + "premiumbunny" + n, ProductType.NonConsumable, "$0.99");
            store.AddProduct(prefix + "bundle1", ProductType.NonConsumable, "$0.99");
        }
        #endregion

        #region Camera, player and bunnies
        private static CameraController BuildCamera()
        {
            GameObject go = Obj("CameraController", null, typeof(Camera), typeof(CameraController));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            // 16 gives the minimum width of 20 that Mountain's slope example works from (a run of
            // 10 − 4 beside a flat of 4).
            go.GetComponent<Camera>().orthographicSize = 16f;
            var camera = go.GetComponent<CameraController>();
            camera.followSpeed = 5f;
            return camera;
        }

        private static PlayerController BuildPlayer(out Bunny[] bunnies)
        {
            GameObject go = Obj("PlayerController", null, typeof(PlayerController));
            go.transform.position = new Vector3(-6f, 0.471f, 0f);
            // One Bunny per BunnyId, in the enum's order (the order BunniesManager.ToggleBunny steps
            // in), up to CACTUSBUNNY: the last three ids have no name in the game's dictionary.
            var roster = new List<Bunny>();
            foreach (BunnyId id in Enum.GetValues(typeof(BunnyId)))
                if (id <= BunnyId.CACTUSBUNNY)
                    roster.Add(BuildBunny(id, go.transform));
            bunnies = roster.ToArray();
            return go.GetComponent<PlayerController>();
        }

        private static Bunny BuildBunny(BunnyId id, Transform parent)
        {
            var bunny = Obj(id.ToString(), parent, typeof(Bunny)).GetComponent<Bunny>();
            bunny.bunnyId = id;
            bunny.sprite = BlankSprite(id.ToString());
            bunny.bunny = Obj("Body", bunny.transform, typeof(Animator), typeof(SpriteRenderer)).GetComponent<Animator>();
            bunny.outline = Obj("Outline", bunny.transform, typeof(Animator)).GetComponent<Animator>();
            Obj("OutlineSprite", bunny.outline.transform, typeof(SpriteRenderer));
            bunny.smack = Obj("Smack", bunny.transform, typeof(SpriteRenderer));
            bunny.smack.SetActive(false);
            var jump = Obj("JumpAudio", bunny.transform, typeof(BunnyAudio)).GetComponent<BunnyAudio>();
            jump.audioSource = jump.GetComponent<AudioSource>();
            jump.audioClips = Array(new AudioClip { name = "Jump" });
            Set(bunny, "bunnyNameId", NameId(id));
            Set(bunny, "themeId", ThemeOf(id));
            return bunny;
        }

        /// <summary>The name id whose name is the bunny's (FATCATGIRL reads CatGirlBunny). Three ids
        /// (SAUDIGAMER, FAKE, PLUMBER) have none; they keep the enum's first id.</summary>
        private static LocalizableElementId NameId(BunnyId id)
        {
            string name = id.ToString();
            if (name.StartsWith("FAT") && id != BunnyId.FATBUNNY)
                name = name.Substring(3);
            if (!name.EndsWith("BUNNY"))
                name += "BUNNY";
            foreach (LocalizableElementId candidate in Enum.GetValues(typeof(LocalizableElementId)))
                if (candidate.ToString().ToUpperInvariant() == name)
                    return candidate;
            return default(LocalizableElementId);
        }

        /// <summary>The themed bunnies; every other bunny wears the default theme.</summary>
        private static ThemeId ThemeOf(BunnyId id)
        {
            switch (id)
            {
                case BunnyId.FROSTYBUNNY: return ThemeId.Frosty;
                case BunnyId.GROOVYBUNNY: return ThemeId.Disco;
                case BunnyId.EASTERBUNNY: return ThemeId.Easter;
                case BunnyId.MONEYGODBUNNY: return ThemeId.MoneyGod;
                case BunnyId.RUSKIBUNNY: return ThemeId.Ruski;
                case BunnyId.VIKINGBUNNY: return ThemeId.Viking;
                default: return ThemeId.Default;
            }
        }

        /// <summary>The mountain bunnies wait on the peaks of mountains 2, 4, ... 12 (one-based).</summary>
        private static readonly BunnyId[] MountainBunnies = { BunnyId.MANIACBUNNY, BunnyId.DUMMYBUNNY, BunnyId.CLOWNBUNNY, BunnyId.KUNGFUBUNNY, BunnyId.BADBUNNY, BunnyId.BONEBUNNY };
        private static readonly int[] MountainIndices = { 2, 4, 6, 8, 10, 12 };
        private static readonly BunnyId[] BingoBunnies = { BunnyId.ZOMBIEBUNNY, BunnyId.ALIENBUNNY, BunnyId.MIMEBUNNY, BunnyId.SAMURAIBUNNY, BunnyId.ROBOBUNNY, BunnyId.GOTHBUNNY };

        private static void BuildPeakRewards()
        {
            var manager = Obj("PeakRewardsManager", null, typeof(PeakRewardsManager)).GetComponent<PeakRewardsManager>();
            var rewards = new List<Bunny>();
            foreach (BunnyId id in MountainBunnies)
            {
                Bunny reward = BuildBunny(id, manager.transform);
                reward.gameObject.SetActive(false);
                rewards.Add(reward);
            }
            manager.rewardBunnies = rewards.ToArray();
            manager.mountainIndices = MountainIndices;
            manager.teaseBunny = rewards[0];
            GameObject star = Prefab("PeakRewardStar", typeof(PeakRewardStarController));
            Obj("OpaqueStar", star.transform, typeof(Animator));
            Obj("TransparentStar", star.transform, typeof(Animator));
            manager.peakRewardStarPrefab = star;
        }
        #endregion

        #region World
        private static WorldManager BuildWorld()
        {
            var world = Obj("WorldManager", null, typeof(WorldManager)).GetComponent<WorldManager>();
            world.terrainContainer = Obj("TerrainContainer", null);
            world.terrainContainerPrefab = Prefab("TerrainContainer");

            // The platform's collider is the unit every landform scales: 4 long and 1 thick, on
            // the layer the dirt-patch raycasts look for.
            GameObject platform = Prefab("Platform", typeof(SpriteRenderer), typeof(BoxCollider2D));
            platform.layer = LayerMask.NameToLayer("Ground");
            platform.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
            world.platformPrefab = platform;

            // A carrot's sprite is the first child of its first child; the big carrot stands on
            // a base named CarrotBase. A small carrot is worth one, the peak's big carrot ten.
            world.smallCarrotPrefab = Carrot("SmallCarrot", 0.5f, 1);
            world.bigCarrotPrefab = Carrot("BigCarrot", 1f, 10);
            world.bigCarrotBase = Obj("CarrotBase", world.bigCarrotPrefab.transform, typeof(SpriteRenderer));

            GameObject waterfall = Prefab("Waterfall", typeof(SpriteRenderer), typeof(BoxCollider2D));
            waterfall.GetComponent<BoxCollider2D>().isTrigger = true;
            world.waterfallPrefab = waterfall;

            // Bush and grasses: sprites of a real size, an outline child, and for the bush the two
            // egg slots (children 1 and 2) the Easter theme fills.
            world.bushPrefab = Decoration("Bush", DecorationType.Bush, 120, 80);
            Obj("Egg1", world.bushPrefab.transform, typeof(SpriteRenderer)).SetActive(false);
            Obj("Egg2", world.bushPrefab.transform, typeof(SpriteRenderer)).SetActive(false);
            world.grass1Prefab = Decoration("Grass1", DecorationType.Grass1, 60, 30);
            world.grass2Prefab = Decoration("Grass2", DecorationType.Grass2, 90, 40);

            world.springPrefab = Prefab("Spring", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D));
            world.bigDirtPatchPrefab = SpritePrefab("BigDirtPatch", 80, 60);
            world.smallDirtPatchPrefab = SpritePrefab("SmallDirtPatch", 40, 30);
            // A prop: child 0 the couplet overlay, child 1 the highlight.
            world.propPrefab = SpritePrefab("Prop", 100, 150);
            Obj("Decal", world.propPrefab.transform, typeof(SpriteRenderer));
            Obj("Highlight", world.propPrefab.transform, typeof(SpriteRenderer));

            GameObject sign = Prefab("MountainSign", typeof(MountainSign), typeof(Animator));
            Set(sign.GetComponent<MountainSign>(), "numberText", Ui("Number", sign.transform, typeof(Text)).GetComponent<Text>());
            Set(sign.GetComponent<MountainSign>(), "pole", Obj("Pole", sign.transform, typeof(SpriteRenderer)));
            Set(sign.GetComponent<MountainSign>(), "flag", Obj("Flag", sign.transform, typeof(SpriteRenderer)));
            world.mountainSignPrefab = sign;
            world.flagPolePrefab = Prefab("FlagPole", typeof(FlagPole), typeof(Animator), typeof(SpriteRenderer));

            world.clouds1 = Obj("Clouds1", world.transform, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>();
            world.clouds2 = Obj("Clouds2", world.transform, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>();
            Set(world, "eggSprites", Array(BlankSprite("EggBlue", 30, 40), BlankSprite("EggPink", 30, 40)));
            foreach (string fx in new[] { "idolBeamsLeft", "idolBeamsRight" })
                Set(world, fx, Obj(fx, world.transform, typeof(Animator)));
            return world;
        }

        private static GameObject Carrot(string name, float radius, int value)
        {
            GameObject carrot = Prefab(name, typeof(SimpleCarrot));
            Set(carrot.GetComponent<SimpleCarrot>(), "value", value);
            carrot.GetComponent<CircleCollider2D>().radius = radius;
            carrot.GetComponent<CircleCollider2D>().isTrigger = true;
            GameObject body = Obj("Body", carrot.transform);
            Obj("Sprite", body.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = BlankSprite(name, 40, 60);
            return carrot;
        }

        private static GameObject Decoration(string name, DecorationType type, int width, int height)
        {
            GameObject go = SpritePrefab(name, width, height);
            var decoration = go.AddComponent<Decoration>();
            decoration.decorationType = type;
            decoration.decorationOutline = Obj("Outline", go.transform, typeof(SpriteRenderer));
            return go;
        }

        private static GameObject SpritePrefab(string name, int width, int height)
        {
            GameObject go = Prefab(name, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = BlankSprite(name, width, height);
            return go;
        }

        private static void BuildThemeManager()
        {
            var theme = Obj("ThemeManager", null, typeof(ThemeManager)).GetComponent<ThemeManager>();
            // The starting props: child 1 of the left one is the overlay two bunnies show.
            theme.leftStartingProp = Obj("LeftStartingProp", theme.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            Obj("Decal", theme.leftStartingProp.transform, typeof(SpriteRenderer));
            Obj("Highlight", theme.leftStartingProp.transform, typeof(SpriteRenderer));
        }

        /// <summary>Two far and two near mountain layers behind the terrain.</summary>
        private static void BuildBackgroundMountains()
        {
            var mountains = Obj("BackgroundMountainsManager", null, typeof(BackgroundMountainsManager)).GetComponent<BackgroundMountainsManager>();
            mountains.farMountainLayers = Array(Layer("FarMountains1", mountains.transform, 30f), Layer("FarMountains2", mountains.transform, 29f));
            mountains.nearMountainLayers = Array(Layer("NearMountains1", mountains.transform, 20f), Layer("NearMountains2", mountains.transform, 19f));
        }

        private static SpriteRenderer Layer(string name, Transform parent, float z)
        {
            var renderer = Obj(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            renderer.transform.localPosition = new Vector3(0f, 0f, z);
            renderer.sprite = BlankSprite(name, 2000, 800);
            return renderer;
        }

        /// <summary>A parallax strip of two sprites and a cloud emitter with two clouds.</summary>
        private static void BuildScenery(CameraController camera)
        {
            var layer = Obj("ParallaxLayer", null, typeof(ParallaxLayer)).GetComponent<ParallaxLayer>();
            layer.spriteRenderers = Array(
                Obj("Hills1", layer.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(),
                Obj("Hills2", layer.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            foreach (SpriteRenderer renderer in layer.spriteRenderers)
                renderer.sprite = BlankSprite(renderer.name, 2000, 500);
            layer.velocity = new Vector3(-0.5f, 0f, 0f);
            camera.parallaxLayers = Array(layer.gameObject);
            camera.parallaxCoefficients = Array(0.5f);

            var emitter = Obj("CloudEmitter", null, typeof(CloudEmitter)).GetComponent<CloudEmitter>();
            emitter.cloudPool = Array(
                Obj("Cloud1", emitter.transform, typeof(CloudController), typeof(SpriteRenderer)).GetComponent<CloudController>(),
                Obj("Cloud2", emitter.transform, typeof(CloudController), typeof(SpriteRenderer)).GetComponent<CloudController>());
            emitter.averageEmissionPeriod = 10f;
            emitter.averageStartPosition = new Vector3(-20f, 10f, 5f);
            emitter.averageEndPosition = new Vector3(20f, 10f, 5f);
            emitter.averageScale = Vector3.one;
            emitter.averageCloudSpeed = 1f;
        }
        #endregion
    }
}
