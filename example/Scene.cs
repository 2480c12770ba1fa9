// The game's scene, built in code as the engine would load it: one object per manager and menu, the
// menus' texts and buttons as their children, inactive prefabs for the pools. Everything is made
// under an inactive root and wired, then the root is activated, which runs every Awake.
using System.Collections.Generic;
using System.Reflection;
using Missiles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene objects are created by name under one root, so Program.Click and the "show" command find
/// them by component type and object name.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // Components added under this inactive root get no Awake yet, so every field wired below
        // is already set when the singletons register.
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        Transform scene = root.transform;

        Add<Settings>("Settings", scene);
        Add<Dictionary>("Dictionary", scene);
        SoundController sound = Add<SoundController>("SoundController", scene);
        // The audio source sits on the SoundController's own object, beside the three clips it is
        // given.
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.clickClip = new AudioClip { name = "click" };
        sound.shieldClip = new AudioClip { name = "shield" };
        sound.boostClip = new AudioClip { name = "boost" };
        RemoteConfig remoteConfig = Add<RemoteConfig>("RemoteConfig", scene);
        remoteConfig.adsConfigChanged = new UnityEvent();
        Add<SocialController>("SocialController", scene);
        Add<AchievementsController>("AchievementsController", scene);
        Add<ReportManager>("ReportManager", scene);
        PlayerProfile profile = Add<PlayerProfile>("PlayerProfile", scene);
        // Planes and CloudSaveManager are separate scene objects. The profile only holds
        // references to them, and PlaneChooser later shares the same Planes.
        profile.planes = Add<Planes>("Planes", scene);
        profile.cloudSave = Add<CloudSaveManager>("CloudSave", scene);
        AdsManager ads = Add<AdsManager>("AdsManager", scene);
        // These AdsManager fields are private, so Set assigns them through reflection by exact
        // field name.
        Set(ads, "remoteConfig", remoteConfig);
        Set(ads, "androidAdMobAppId", "app-id");
        Set(ads, "androidAdMobId", "interstitial-id");
        Set(ads, "androidAdMobRewardedId", "rewarded-id");
        Add<IAPManager>("IAPManager", scene);
        GameParamsProvider paramsProvider = Add<GameParamsProvider>("GameParams", scene);
        // The normal params keep their defaults. The fast ones scale speed by 1.5, delay by 0.7
        // and score by 2, so in fast mode GameState.Scale turns 10 star points into 20.
        paramsProvider.normalParams = Add<GameParams>("NormalParams", scene);
        paramsProvider.fastParams = Add<GameParams>("FastParams", scene);
        paramsProvider.fastParams.speedMultiplier = 1.5f;
        paramsProvider.fastParams.delayMultiplier = 0.7f;
        paramsProvider.fastParams.scoreMultiplier = 2f;
        Add<GameState>("GameState", scene);

        Player player = Add<Player>("Player", scene);
        // The player gets a circle collider of radius 2. The camera's CameraController then
        // follows the player's transform.
        player.gameObject.AddComponent<CircleCollider2D>().radius = 2f;
        Camera camera = Add<Camera>("Camera", scene);
        camera.gameObject.AddComponent<CameraController>().target = player.transform;

        StarsManager stars = Add<StarsManager>("StarsManager", scene);
        // Star prefabs are tagged "Star" with collider radius 2. A single GroupStarSpawner, a
        // child of the manager, is the only spawner.
        stars.starsPool = Pool("Star", "Star", 2f, scene);
        stars.spawners = new StarSpawner[] { Add<GroupStarSpawner>("StarWave", stars.transform) };
        MissilesManager missiles = Add<MissilesManager>("MissilesManager", scene);
        // The Missile component goes onto the inactive prefab after Pool has built it, so it is
        // part of the prefab but wakes only on active copies.
        missiles.missilePool = Pool("Missile", "Untagged", 1.5f, scene);
        missiles.missilePool.prefab.AddComponent<Missile>();
        // Each power-up kind has its tag as both the object-name prefix and the prefab tag. Shield
        // uses a first delay of 10 and Boost 15.
        PowerUps("Shield", 10f, scene);
        PowerUps("Boost", 15f, scene);
        CloudsManager clouds = Add<CloudsManager>("CloudsManager", scene);
        clouds.gameCamera = camera;
        clouds.cloudPools = new[] { Pool("Cloud", "Untagged", 0f, scene) };
        // Pool always adds a collider, so the cloud prefab's collider is removed here. The radius
        // of 0 passed to Pool has no effect.
        Object.Destroy(clouds.cloudPools[0].prefab.GetComponent<CircleCollider2D>());
        GameController gameController = Add<GameController>("GameController", scene);
        gameController.player = player;

        Transform ui = Make("UI", scene).transform;
        OptionsMenu options = Menu<OptionsMenu>("OptionsMenu", ui);
        // The login popup is shared by the main and end menus, and the privacy popup by the main
        // and options menus, so one object serves each pair.
        PopUp loginImposible = Menu<PopUp>("LoginImposiblePopUp", ui);
        PopUp privacyPolicy = Menu<PrivacyPolicyPopUp>("PrivacyPolicyPopUp", ui);
        Tutorial tutorial = Menu<Tutorial>("Tutorial", ui);
        gameController.tutorial = tutorial;

        MainMenu main = Menu<MainMenu>("MainMenu", ui);
        main.soundButton = Toggle("SoundButton", main.transform);
        main.normalBestScoreText = Label("NormalBestScore", main.transform);
        main.fastBestScoreText = Label("FastBestScore", main.transform);
        main.pointsText = Label("Coins", main.transform);
        main.optionsMenu = options;
        main.shopMenu = Menu<ShopMenu>("ShopMenu", ui);
        main.loginImposiblePopUp = loginImposible;
        AdForCoinsPopUp adCoins = Menu<AdForCoinsPopUp>("AdForCoinsPopUp", ui);
        adCoins.errorPopUp = Menu<PopUp>("AdErrorPopUp", ui);
        adCoins.successPopUp = Menu<StarsAddedPopUp>("StarsAddedPopUp", ui);
        adCoins.successPopUp.amountText = Label("StarsAdded", adCoins.successPopUp.transform);
        main.adCoinsPopUp = adCoins;
        main.adNotReadyPopUp = Menu<AdNotReadyPopUp>("AdNotReadyPopUp", ui);
        // The wait-time label is nested in the AdWait container, so showing or hiding that
        // container shows or hides the label with it.
        main.adNotReadyPopUp.timeTextContainer = Make("AdWait", main.adNotReadyPopUp.transform);
        main.adNotReadyPopUp.timeText = Label("AdWaitTime", main.adNotReadyPopUp.timeTextContainer.transform);
        main.adNotReadyPopUp.addCoinsPopUp = adCoins;
        GameModeChooser chooser = Add<GameModeChooser>("GameModeChooser", main.transform);
        chooser.normalGameModeButton = Make("NormalButton", chooser.transform).GetComponent<RectTransform>();
        chooser.fastGameModeButton = Make("FastButton", chooser.transform).GetComponent<RectTransform>();
        chooser.fastGameModeButton.position = new Vector3(200, 0);
        chooser.gameModeSelector = Make("Selector", chooser.transform).GetComponent<RectTransform>();
        main.gameModeChooser = chooser;
        main.cloudsHighScreen = Make("CloudsHighScreen", main.transform);
        main.cloudsShortScreen = Make("CloudsShortScreen", main.transform);
        // AddCoinsButton shares its object with the Image and Button that ButtonOf added. Its
        // private pulseAnimator is then set to an Animator on that same object.
        main.addCoinsButton = ButtonOf("AddCoinsButton", main.transform).gameObject.AddComponent<AddCoinsButton>();
        Set(main.addCoinsButton, "pulseAnimator", main.addCoinsButton.gameObject.AddComponent<Animator>());
        main.planeChooser = Add<PlaneChooser>("PlaneChooser", main.transform);
        main.planeChooser.planes = profile.planes;
        main.planeChooser.nameText = Label("PlaneName", main.planeChooser.transform);
        main.planeChooser.priceText = Label("PlanePrice", main.planeChooser.transform);
        main.fernFlowerPopUp = Menu<FernFlowerPopUp>("FernFlowerPopUp", ui);
        main.privacyPolicyPopUp = privacyPolicy;

        GameUI gameUI = Menu<GameUI>("GameUI", ui);
        gameUI.timeText = Label("Time", gameUI.transform);
        gameUI.starsText = Label("Stars", gameUI.transform);
        gameUI.pauseButton = ButtonOf("PauseButton", gameUI.transform);
        gameUI.bonusText = Label("Bonus", gameUI.transform);
        // ButtonsInput is a child of the GameUI object, and Player reads its input from it.
        player.buttonsInput = Add<ButtonsInput>("ButtonsInput", gameUI.transform);

        EndGameMenu end = Menu<EndGameMenu>("EndGameMenu", ui);
        end.title = Make("Title", end.transform);
        end.bestScoreTitle = Make("BestScoreTitle", end.transform);
        end.scoreText = Label("Score", end.transform);
        end.starsScoreText = Label("StarsScore", end.transform);
        end.timeScoreText = Label("TimeScore", end.transform);
        end.bonusGroup = Make("BonusGroup", end.transform);
        // The bonus score label sits inside bonusGroup, the object EndGameMenu holds for the whole
        // bonus row.
        end.bonusScoreText = Label("BonusScore", end.bonusGroup.transform);
        end.optionsMenu = options;
        end.loginImposiblePopUp = loginImposible;
        end.coinsText = Label("EndCoins", end.transform);
        end.doubleRewardButton = Make("DoubleRewardButton", end.transform);
        end.rewardDoubledInfo = Make("RewardDoubledInfo", end.transform);
        gameController.endGameMenu = end;

        options.soundButton = Toggle("OptionsSoundButton", options.transform);
        options.inputButton = ButtonOf("InputButton", options.transform).gameObject.AddComponent<StateButton>();
        // Three default ButtonImages entries make stateImages three long.
        options.inputButton.stateImages = new List<StateButton.ButtonImages> { new StateButton.ButtonImages(), new StateButton.ButtonImages(), new StateButton.ButtonImages() };
        options.loginGroup = Make("LoginGroup", options.transform);
        options.loginButton = Toggle("LoginButton", options.loginGroup.transform);
        options.loginText = Label("Login", options.loginGroup.transform);
        options.restorePurchasesGroup = Make("RestorePurchasesGroup", options.transform);
        options.tutorial = tutorial;
        options.privacyPolicyPopUp = privacyPolicy;

        // ScreenManager is made last and given the fully wired main menu.
        Add<ScreenManager>("ScreenManager", scene).mainMenu = main;

        root.SetActive(true);
    }

    /// <summary>
    /// SetParent keeps the default world position, which is the origin for a new object.
    /// </summary>
    static GameObject Make(string name, Transform parent)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Every menu gets a CanvasGroup on its object before the menu component is added. The
    /// component itself is returned.
    /// </summary>
    static T Menu<T>(string name, Transform parent) where T : GameMenu
    {
        GameObject gameObject = Make(name, parent);
        gameObject.AddComponent<CanvasGroup>();
        return gameObject.AddComponent<T>();
    }

    static Text Label(string name, Transform parent)
    {
        return Add<Text>(name, parent);
    }

    /// <summary>
    /// Image and Button share one object, and the Button is returned. Toggle adds a ToggleButton to
    /// that same object.
    /// </summary>
    static Button ButtonOf(string name, Transform parent)
    {
        GameObject gameObject = Make(name, parent);
        gameObject.AddComponent<Image>();
        return gameObject.AddComponent<Button>();
    }

    static ToggleButton Toggle(string name, Transform parent)
    {
        return ButtonOf(name, parent).gameObject.AddComponent<ToggleButton>();
    }

    /// <summary>A pool with its inactive prefab: a tagged object with a circle collider.</summary>
    static ObjectPool Pool(string name, string tag, float radius, Transform parent)
    {
        // The prefab is a child of the pool's object and is deactivated last. It stays inactive
        // after the root is activated, so only copies made from it become active.
        ObjectPool pool = Add<ObjectPool>(name + "Pool", parent);
        pool.prefab = Make(name, pool.transform);
        pool.prefab.tag = tag;
        pool.prefab.AddComponent<CircleCollider2D>().radius = radius;
        pool.prefab.SetActive(false);
        return pool;
    }

    static void PowerUps(string tag, float firstSpawnDelay, Transform parent)
    {
        // The manager and its pool are siblings under parent. With the default step of 0.25,
        // spawnFunction gives max(5, 10 − 0.25·x): 8 after 8 spawns, and 5 from 20 spawns on.
        PowerUpManager manager = Add<PowerUpManager>(tag + "Manager", parent);
        manager.powerUpPool = Pool(tag, tag, 2.5f, parent);
        manager.firstSpawnDelay = firstSpawnDelay;
        manager.spawnFunction = new Function.Parameters { startDelay = 10f, minDelay = 5f };
        manager.angleRanges = new[] { new FloatRange(90, 270) };
    }

    /// <summary>A private serialized field, set as the scene load sets it.</summary>
    static void Set(object target, string field, object value)
    {
        // Only non-public instance fields declared on the runtime type are searched. A misspelled
        // name gives a null FieldInfo, and SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
