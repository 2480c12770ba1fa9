/*
 * Drives the menus through button clicks, key presses and a simulated controller. It checks
 * results through shown texts, singleton state and lines printed to the captured output. Several
 * tests relaunch midway to prove that a choice is saved and read back, such as game mode, sound or
 * a bought plane. Press sends a named button and then steps a frame so the menus see it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Missiles;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests : PlayTest
{
    static void Press(string button)
    {
        Host.PressButton(button);
        Host.Frame();
    }

    [Fact]
    public void ChosenGameModeIsPlayedAndChosenAgainAtTheNextLaunch()
    {
        Click("GameModeChooser.SelectFastGameMode");
        Click("MainMenu.OnPlay");
        Assert.Equal(GameMode.Fast, GameState.instance.GameMode);
        Launch();
        // The relaunch restores Fast as the chooser's mode.
        Assert.Equal(GameMode.Fast, Find<GameModeChooser>().GameMode);
        Click("GameModeChooser.SelectNormalGameMode");
        Click("MainMenu.OnPlay");
        Assert.Equal(GameMode.Normal, GameState.instance.GameMode);
    }

    [Fact]
    public void OptionsSetSoundInputAndLoginAndBackClosesTheTutorialThenOptions()
    {
        Click("MainMenu.OnOptions");
        Click("PlaneChooser.OnNext");
        Assert.Contains("Sound: click", Output.ToString());
        Click("OptionsMenu.OnSound");
        Assert.False(Find<OptionsMenu>().soundButton.Toggled);
        Host.Run(0.3f);
        // Clearing the output makes the next check see only clicks made with sound off.
        Output.GetStringBuilder().Clear();
        Click("PlaneChooser.OnNext");
        Assert.Equal("Biplane", Shown("PlaneName"));
        Assert.DoesNotContain("Sound: click", Output.ToString());

        Click("OptionsMenu.OnInput");
        Assert.Equal(Settings.InputTypes.Buttons, Settings.instance.InputType);
        Click("OptionsMenu.OnInput");
        Assert.Equal(Settings.InputTypes.Touch, Settings.instance.InputType);
        Host.SetController("pad");
        // Connecting a controller switches the type to Joystick without a click; after one more
        // click and a disconnect, the type is Touch.
        Assert.Equal(Settings.InputTypes.Joystick, Settings.instance.InputType);
        Click("OptionsMenu.OnInput");
        Host.SetController(null);
        Assert.Equal(Settings.InputTypes.Touch, Settings.instance.InputType);

        Assert.Equal("Log out", Shown("Login"));
        Click("OptionsMenu.OnLogin");
        Assert.Equal("Log in", Shown("Login"));
        // Logging out clears LoggedIn, and the label offers to log in again.
        Assert.False(SocialController.instance.LoggedIn);
        Click("OptionsMenu.OnLogin");
        Assert.Equal("Log out", Shown("Login"));

        Click("OptionsMenu.OnTutorial");
        Assert.True(Find<Tutorial>());
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.5f);
        // The first Escape closes only the tutorial opened from options; the second closes
        // options.
        Assert.False(Find<Tutorial>());
        Assert.True(Find<OptionsMenu>());
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.False(Find<OptionsMenu>());

        Click("MainMenu.OnOptions");
        Click("OptionsMenu.OnClose");
        Host.Run(0.5f);
        Click("MainMenu.OnPlay");
        Host.Run(0.5f);
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.5f);
        // Escape during the first game's tutorial leaves the tutorial open.
        Assert.True(Find<Tutorial>());
    }

    [Fact]
    public void MainMenuSoundButtonTurnsSoundOffAndOn()
    {
        Click("MainMenu.OnSound");
        Assert.False(Settings.instance.SoundEnabled);
        Launch();
        Assert.False(Find<MainMenu>().soundButton.Toggled);
        Click("MainMenu.OnSound");
        Assert.True(Settings.instance.SoundEnabled);
        Assert.True(Find<MainMenu>().soundButton.Toggled);
    }

    [Fact]
    public void LeaderboardAndAchievementsShowOrTellLoginIsImpossibleAfterAFailedSignIn()
    {
        // Launch is spelled out here so that sign-in can be made unavailable after the host is
        // cleared and before the scene is built.
        Host.Clear();
        PlayGamesHost.SignInAvailable = false;
        Scene.Build();
        Host.Frame();
        PopUp loginImpossible = Find<MainMenu>().loginImposiblePopUp;
        Click("MainMenu.OnLeaderboard");
        Assert.True(loginImpossible.gameObject.activeSelf);
        Click("PopUp.OnClose");
        Host.Run(0.5f);
        Assert.False(loginImpossible.gameObject.activeSelf);
        Click("MainMenu.OnAchievements");
        Assert.True(loginImpossible.gameObject.activeSelf);
        // After the failed sign-in, both buttons open the login-impossible pop-up, and neither
        // list is shown.
        Assert.DoesNotContain("Play Games: show", Output.ToString());

        // The ordinary relaunch expects sign-in to work again, so both lists are shown.
        Launch();
        Click("MainMenu.OnLeaderboard");
        Click("MainMenu.OnAchievements");
        Assert.False(Find<MainMenu>().loginImposiblePopUp.gameObject.activeSelf);
        Assert.Contains("Play Games: show all leaderboards", Output.ToString());
        Assert.Contains("Play Games: show achievements", Output.ToString());
    }

    [Fact]
    public void GameEndSubmitsTheScoreToItsModesLeaderboardAndReportsAchievementsReached()
    {
        // Lowering the first achievement's target to 1 lets a short game reach it, and marking the
        // tutorial as shown makes Play start the game at once.
        AchievementsController.instance.achievements[0].target = 1;
        Settings.instance.TutorialShowed();
        Click("GameModeChooser.SelectFastGameMode");
        Click("MainMenu.OnPlay");
        Host.Run(2f);
        Crash();
        Assert.True(Find<EndGameMenu>());
        string output = Output.ToString();
        Assert.Contains("Play Games: score " + GameState.instance.Score + " to leaderboard_fast", output);
        // The score goes to the fast leaderboard, score_100 is reported complete, and score_250 is
        // not reported at all.
        Assert.Contains("Play Games: achievement achievement_score_100 at 100%", output);
        Assert.DoesNotContain("achievement_score_250", output);
    }

    [Fact]
    public void ControllerDrivesMainMenuGameAndEndMenu()
    {
        Host.SetController("pad");
        Press("Jump");
        // Jump toggles the game mode to Fast.
        Assert.Equal(GameMode.Fast, Find<GameModeChooser>().GameMode);
        Host.SetAxis("Horizontal", 1);
        Host.Frame();
        Assert.Equal("Glider", Shown("PlaneName"));
        Host.SetAxis("Horizontal", -1);
        Host.Run(0.3f);
        Host.SetAxis("Horizontal", 0);
        // The axis held right moves to the next plane after one frame; held left for 0.3 seconds,
        // it goes back one plane to Classic.
        Assert.Equal("Classic", Shown("PlaneName"));
        Press("Submit");
        Assert.Equal(GameState.States.Tutorial, GameState.instance.State);
        Press("Submit");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Running, GameState.instance.State);
        // The second Submit closes the tutorial, and Cancel then pauses the game.
        Press("Cancel");
        Assert.Equal(GameState.States.Paused, GameState.instance.State);
        Click("GameUI.OnPause");
        Crash();
        // On the end menu, Submit restarts the game, while Cancel goes home to the ready state.
        Press("Submit");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Running, GameState.instance.State);
        Crash();
        Press("Cancel");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Ready, GameState.instance.State);
        Assert.True(Find<MainMenu>());
    }

    [Fact]
    public void ShopSellsOnlyPaidPurchasesAndOptionsRestorePurchases()
    {
        Click("MainMenu.OnShop");
        Click("ShopMenu.OnBuy", IAPManager.PRODUCT_COINS_SMALL);
        // Without payment, the purchase adds no coins and logs no business event.
        Assert.Equal("0", Shown("Coins"));
        Assert.DoesNotContain("GameAnalytics: business", Output.ToString());
        StoreHost.PayNextPurchase = true;
        Click("ShopMenu.OnBuy", IAPManager.PRODUCT_COINS_SMALL);
        // A paid small-coins purchase adds 5000.
        Assert.Equal("5000", Shown("Coins"));
        Assert.False(PlayerProfile.instance.AdsRemoved);
        StoreHost.PayNextPurchase = true;
        Click("ShopMenu.OnBuy", IAPManager.PRODUCT_REMOVE_ADS);
        Assert.True(PlayerProfile.instance.AdsRemoved);
        Click("MainMenu.OnOptions");
        Click("OptionsMenu.OnRestorePurchases");
        string output = Output.ToString();
        Assert.Contains("GameAnalytics: resource Source 5000 coins iap", output);
        Assert.Contains("GameAnalytics: business 99 USD coins coins_small shop", output);
        Assert.Contains("GameAnalytics: business 99 USD removeAds remove_ads shop", output);
        // Restoring purchases reports completion with True, and each paid buy has logged a
        // business event.
        Assert.Contains("IAP: restore finished: True", output);
    }

    [Fact]
    public void PlaneChooserBuysOnlyPlanesTheCoinsPayAndKeepsTheChosenOne()
    {
        Click("PlaneChooser.OnNext");
        Assert.Equal("Glider", Shown("PlaneName"));
        Assert.Equal("500", Shown("PlanePrice"));
        Click("PlaneChooser.OnBuy");
        // With no coins, the 500-coin Glider stays unavailable.
        Assert.False(Find<PlaneChooser>().CurrentPlaneAvailable);
        StoreHost.PayNextPurchase = true;
        IAPManager.instance.BuyProduct(IAPManager.PRODUCT_COINS_SMALL);
        Click("PlaneChooser.OnBuy");
        // After 5000 bought coins, the plane costs 500, leaving 4500, and its price is no longer
        // shown.
        Assert.Equal(4500, PlayerProfile.instance.Points);
        Assert.Null(Shown("PlanePrice"));
        Assert.Contains("GameAnalytics: resource Sink 500 coins plane Glider", Output.ToString());
        Host.Frame();
        Launch();
        // The relaunch keeps Glider chosen as plane 1 and still shows it.
        Assert.Equal(1, PlayerProfile.instance.PlaneId);
        Assert.Equal("Glider", Shown("PlaneName"));
    }

    [Fact]
    public void FernFlowerPopUpOpensItsStorePageOnConfirmAndFacebookOpensItsPage()
    {
        Click("MainMenu.OnFernFlower");
        Click("FernFlowerPopUp.OnCancel");
        Host.Run(0.5f);
        Assert.False(Find<FernFlowerPopUp>());
        // Cancelling opens no page.
        Assert.DoesNotContain("OpenURL", Output.ToString());
        Click("MainMenu.OnFernFlower");
        Click("FernFlowerPopUp.OnConfirm");
        // Confirming records the click, and both this pop-up and the other button then print an
        // OpenURL line for their page.
        Assert.True(Settings.instance.FernFlowerClicked);
        Click("MainMenu.OnFacebook");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.fernflower", Output.ToString());
        Assert.Contains("OpenURL: https://www.facebook.com/ExampleGamesStudio", Output.ToString());
    }

    [Fact]
    public void CloudsStayAroundTheCameraAndRemoveCloudsClearsThem()
    {
        CloudsManager manager = Find<CloudsManager>();
        // The pool's object list is private, so Clouds reads it by reflection and keeps only the
        // active clouds.
        FieldInfo pooled = typeof(ObjectPool).GetField("objects", BindingFlags.NonPublic | BindingFlags.Instance);
        List<GameObject> Clouds() => ((List<GameObject>)pooled.GetValue(manager.cloudPools[0])).Where(c => c.activeSelf).ToList();
        Find<Player>().transform.position = new Vector3(800, -800);
        Host.Run(1f);
        Vector3 camera = manager.gameCamera.transform.position;
        // A second after the player is moved far off, 25 clouds are active, each within 220 units
        // of the camera on both axes.
        Assert.Equal(25, Clouds().Count);
        Assert.All(Clouds(), c => Assert.InRange(c.transform.position.x - camera.x, -220, 220));
        Assert.All(Clouds(), c => Assert.InRange(c.transform.position.y - camera.y, -220, 220));
        manager.RemoveClouds();
        Host.Run(1f);
        // RemoveClouds leaves no active cloud after another second.
        Assert.Empty(Clouds());
    }
}
