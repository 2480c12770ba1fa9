/*
 * Drives the game's ad pacing through clicks and stepped frames, and judges it mostly by counting
 * lines in the captured output. The interstitial test chains whole games, so each count is a
 * running total since the test began. The rewarded-ad tests follow coins and pop-ups after an ad
 * is or is not watched to the end. The remote-config tests read AdsManager's private config by
 * reflection. One of them runs a loopback HttpListener on a background thread whose request
 * counter the test thread polls while it steps frames.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GoogleMobileAds.Api;
using Missiles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests : PlayTest
{
    /// <summary>Idles paused, ends the game and restarts; gives the interstitials shown so far.</summary>
    int InterstitialsAfterGame(float idle)
    {
        // The first click pauses, so the idle frame passes with the game stopped; the second click
        // resumes it before the crash ends the game.
        Click("GameUI.OnPause");
        Host.Frame(idle);
        Click("GameUI.OnPause");
        Crash();
        Click("EndGameMenu.OnRestart");
        Host.Run(0.5f);
        // Counts every show since the test began, so callers compare running totals rather than
        // per-game counts.
        return Regex.Matches(Output.ToString(), "show interstitial").Count;
    }

    /// <summary>AdsManager's pacing values: first and next game intervals, rewarded and interstitial delays.</summary>
    static string Preset()
    {
        object config = typeof(AdsManager).GetField("config", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdsManager.instance);
        // Strips each "word: " label from the config's text, leaving only the values in order, as
        // the preset strings below expect.
        return Regex.Replace(config.ToString(), "\\w+: ", "");
    }

    [Fact]
    public void InterstitialShowsAfterTheDelayAndTheGameCount()
    {
        Play();
        // A game with no idle shows nothing; after a 103-second idle the next restart brings the
        // total to 1.
        Assert.Equal(new[] { 0, 1 }, new[] { InterstitialsAfterGame(0), InterstitialsAfterGame(103) });
        Assert.Equal(GameState.States.Running, State.State);
        AdsHost.Fill = false;
        // With Fill off the total stays at 1 through three games, even after another 103-second
        // idle.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { InterstitialsAfterGame(103), InterstitialsAfterGame(0), InterstitialsAfterGame(0) });
        AdsHost.Fill = true;
        // Once Fill is back on, the total reaches 2 only at the fourth restart.
        Assert.Equal(new[] { 1, 1, 1, 2 }, new[] { InterstitialsAfterGame(0), InterstitialsAfterGame(103), InterstitialsAfterGame(0), InterstitialsAfterGame(0) });
    }

    [Fact]
    public void RewardedAdDoublesTheGameRewardOnce()
    {
        Play();
        Host.Run(1f);
        Crash();
        EndGameMenu menu = Find<EndGameMenu>();
        Assert.True(menu.doubleRewardButton.activeSelf);
        Click("EndGameMenu.OnDoubleReward");
        Host.Frame();
        // The one coin earned in a one-second game becomes 2, and the info object replaces the
        // button.
        Assert.Equal((2, true, false), (PlayerProfile.instance.Points, menu.rewardDoubledInfo.activeSelf, menu.doubleRewardButton.activeSelf));
        Assert.Contains("GameAnalytics: resource Source 1 coins game doubledGame", Output.ToString());
        Click("EndGameMenu.OnDoubleReward");
        Host.Run(10f);
        Click("EndGameMenu.OnDoubleReward");
        Host.Frame();
        Assert.Equal((2, true), (PlayerProfile.instance.Points, menu.rewardDoubledInfo.activeSelf));
        // Three clicks print only two shows, and neither later click adds coins beyond the doubled
        // 2.
        Assert.Equal(2, Regex.Matches(Output.ToString(), "show rewarded").Count);
        Host.Run(10f);
        Assert.True(AdsManager.instance.ShowRewardedAd(null, null));
    }

    [Fact]
    public void RewardedAdGivesCoinsOrAnErrorOrAWait()
    {
        AdForCoinsPopUp popUp = Find<MainMenu>().adCoinsPopUp as AdForCoinsPopUp;
        AdsHost.WatchToEnd = false;
        Click("MainMenu.OnAddCoins");
        Click("AdForCoinsPopUp.OnShowAd");
        Host.Run(0.5f);
        // An ad not watched to the end gives no coins, closes the coins pop-up and opens its error
        // pop-up.
        Assert.Equal((0, false, true), (PlayerProfile.instance.Points, popUp.isActiveAndEnabled, popUp.errorPopUp.isActiveAndEnabled));
        Click("MainMenu.OnAddCoins");
        Assert.Equal((true, null), ((bool)Find<AdNotReadyPopUp>(), Shown("AdWaitTime")));
        Click("AdNotReadyPopUp.OnClose");
        Host.Run(10f);
        AdsHost.WatchToEnd = true;
        Click("MainMenu.OnAddCoins");
        Click("AdForCoinsPopUp.OnShowAd");
        Host.Run(0.5f);
        Assert.Equal((750, "+750"), (PlayerProfile.instance.Points, Shown("StarsAdded")));
        Click("MainMenu.OnAddCoins");
        Assert.Equal("1:00", Shown("AdWaitTime"));
        Settings.instance.rewardedAdDelay = 0;
        Host.Run(1.5f);
        // With the delay at zero, 1.5 seconds close the not-ready pop-up and leave the coins
        // pop-up open again.
        Assert.Equal((false, true), ((bool)Find<AdNotReadyPopUp>(), popUp.isActiveAndEnabled));
    }

    [Fact]
    public void AddCoinsButtonBrightensWhenTheRewardedAdReloadsAfterAGame()
    {
        Play();
        Host.Run(1f);
        Crash();
        Click("EndGameMenu.OnDoubleReward");
        Click("EndGameMenu.OnHome");
        Host.Run(0.5f);
        Graphic button = Find<MainMenu>().addCoinsButton.GetComponent<Button>().targetGraphic;
        // Right after the doubling ad the button is dimmed to alpha 0.3; 20 seconds later it is
        // fully opaque.
        Assert.Equal(0.3f, button.color.a);
        Host.Run(20f);
        Assert.Equal(1f, button.color.a);
    }

    [Fact]
    public void ServerReplyChangesTheAdsPresetAndIsKeptForTheNextLaunch()
    {
        // Port 0 lets the system pick a free loopback port, and the probe is stopped at once so
        // HttpListener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string origin = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add(origin + "/");
        server.Start();
        int requests = 0;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerResponse response = server.GetContext().Response;
                    // The test thread polls this counter, hence the interlocked increment; the
                    // first two requests get status 500 and every later one the fixed reply.
                    if (Interlocked.Increment(ref requests) < 3)
                    {
                        response.StatusCode = 500;
                    }
                    else
                    {
                        response.OutputStream.Write(Encoding.ASCII.GetBytes("08c6c1b30e7b371520dabb6cb8bf226d"));
                    }
                    // Closing sends the response; after server.Stop, GetContext throws and the
                    // catch ends the background thread.
                    response.Close();
                }
            }
            catch
            {
                // the server stopped
            }
        }) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("WEB_ORIGIN", origin);
        Launch();
        // The first request comes at launch and the retry 14 seconds later; the third comes only
        // after a further 15 to 20 seconds of unscaled time.
        Until(() => requests == 1);
        Host.Run(14f);
        Until(() => requests == 2);
        float failed = Time.unscaledTime;
        Thread.Sleep(100);
        Host.Frame();
        Host.Run(14f);
        Until(() => Find<RemoteConfig>().AdsConfigId == 5);
        Assert.InRange(Time.unscaledTime - failed, 15f, 20f);
        Assert.Equal("2, 2, 60, 20, True", Preset());
        server.Stop();
        // With the server stopped, the relaunch still yields the same preset, carried over in the
        // prefs that Launch keeps.
        Launch();
        Assert.Equal("2, 2, 60, 20, True", Preset());
    }

    static void Until(Func<bool> done)
    {
        // Steps a frame every 5 ms until the condition holds and gives up silently after 1000
        // tries, so a timeout shows up as the next assertion failing.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Thread.Sleep(5);
            Host.Frame();
        }
    }

    [Fact]
    public void RepliesPickPresetsAndUnknownFallsBackToFive()
    {
        string[] replies = { "5ef61d805f347eaa052f96f69b6ea4db", "c129b034ade055605373eda9d5d7a065", "4adafdc62f73992aac645d790329f994",
            "582663e2cde19ddf010c11c3d6eb3739", "0eda50699de530120e17bad4d43b4d78", "08c6c1b30e7b371520dabb6cb8bf226d", "unknown" };
        string[] presets = { "1, 3, 60, 102.3", "3, 3, 60, 180", "2, 2, 60, 120", "4, 4, 60, 20", "3, 3, 60, 20", "2, 2, 60, 20" };
        for (int i = 0; i < replies.Length; i++)
        {
            // Each reply is stored under "arc" before launch, and the i-th reply gives config id i
            // and its preset; "unknown" at i = 6 maps through Math.Min(6, 5) to id 5 and the last
            // preset.
            PlayerPrefs.SetString("arc", replies[i]);
            Launch();
            Assert.Equal(Math.Min(i, 5), Find<RemoteConfig>().AdsConfigId);
            Assert.Equal(presets[Math.Min(i, 5)] + ", True", Preset());
        }
    }
}
