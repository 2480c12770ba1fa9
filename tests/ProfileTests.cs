/*
 * Checks how PlayerProfile is loaded, merged and saved. Each test writes an encrypted profile or
 * cloud save, relaunches, and reads PlayerProfile's values, shown texts or Play Games lines in the
 * captured output. LaunchWith clears prefs and stores the encrypted profile. It also writes an
 * optional save file into the SAVEDGAMES folder, then clears the output so that only the launch's
 * lines are checked. BuyCoins pays for one small coin pack, worth 5000.
 */
using System;
using System.IO;
using System.Reflection;
using Encryption;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ProfileTests : GameTest
{
    static void BuyCoins()
    {
        StoreHost.PayNextPurchase = true;
        IAPManager.instance.BuyProduct(IAPManager.PRODUCT_COINS_SMALL);
        Host.Frame();
    }

    /// <summary>A next launch with only this profile in PlayerPrefs, and this cloud save when given.</summary>
    void LaunchWith(string profile, string cloud = null)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("profile", EncryptionHelper.Encrypt(profile, "YOUR_PROFILE_KEY"));
        if (cloud != null)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("SAVEDGAMES"), "missiles_save");
            File.WriteAllText(path, EncryptionHelper.Encrypt(cloud, "YOUR_CLOUD_SAVE_KEY"));
        }
        Output.GetStringBuilder().Clear();
        Launch();
    }

    [Fact]
    public void CloudSaveIsWrittenWhenMissingCanBeDeletedAndBringsTheProfileToEmptyPrefs()
    {
        BuyCoins();
        Click("MainMenu.OnDeleteCloudSave");
        Assert.Contains("Play Games: deleted missiles_save", Output.ToString());
        Output.GetStringBuilder().Clear();
        Launch();
        // After the cloud save is deleted, the relaunch reads an empty save and commits a new one.
        Assert.Contains("Play Games: read 0 bytes", Output.ToString());
        Assert.Contains("Play Games: committed", Output.ToString());
        Click("MainMenu.OnDeleteCloudSave");
        BuyCoins();
        Output.GetStringBuilder().Clear();
        Click("MainMenu.OnOptions");
        Click("OptionsMenu.OnLogin");
        Click("OptionsMenu.OnLogin");
        // Logging out and in reads a non-empty save and deletes nothing.
        Assert.Matches("Play Games: read [1-9]", Output.ToString());
        Assert.DoesNotContain("deleted", Output.ToString());
        PlayerPrefs.DeleteAll();
        Launch();
        // With prefs emptied, the two purchases, 10000 coins, come back from the cloud.
        Assert.Equal(10000, PlayerProfile.instance.Points);
        Assert.Equal("10000", Shown("Coins"));
    }

    [Fact]
    public void ProfileIsKeptEncryptedInPlayerPrefsAcrossLaunches()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        BuyCoins();
        string stored = PlayerPrefs.GetString("profile");
        Assert.NotEmpty(stored);
        // The stored profile must not show its field names in plain text.
        Assert.DoesNotContain("points", stored);
        // Swapping in an empty saved-games folder leaves prefs as the only source of the 5000
        // coins after the relaunch.
        Environment.SetEnvironmentVariable("SAVEDGAMES", Directory.CreateTempSubdirectory().FullName);
        Launch();
        Assert.Equal(5000, PlayerProfile.instance.Points);
    }

    [Fact]
    public void CloudMergeTakesCoinsPlanesAndStreakFromMoreActionsAndTheBestScores()
    {
        string local = "{\"a1\":3,\"a2\":0,\"points\":100,\"bestScore\":50,\"bestFastScore\":1,\"unlockedPlanes\":[1],\"sDaysPlayed\":2}";
        string cloud = "{\"a2\":0,\"points\":700,\"bestScore\":30,\"bestFastScore\":9,\"unlockedPlanes\":[2],\"sDaysPlayed\":4,\"a1\":";
        LaunchWith(local, cloud + "5}");
        PlayerProfile p = PlayerProfile.instance;
        // Cloud a1 of 5 beats local 3, so coins, planes and streak come from the cloud, while each
        // best score is the higher of the two; nothing is committed.
        Assert.Equal(new[] { 700, 50, 9, 2, 4 }, new[] { p.Points, p.BestNormalScore, p.BestFastScore, p.NumUnlockedPlanes, p.SubsequentDaysPlayed });
        Assert.DoesNotContain("Play Games: committed", Output.ToString());
        LaunchWith(local, cloud + "1}");
        p = PlayerProfile.instance;
        // With cloud a1 at 1, the local coins, planes and streak win, the best scores still take
        // the maximum, and the merged profile is committed.
        Assert.Equal(new[] { 100, 50, 9, 1, 2 }, new[] { p.Points, p.BestNormalScore, p.BestFastScore, p.NumUnlockedPlanes, p.SubsequentDaysPlayed });
        Assert.Contains("Play Games: committed", Output.ToString());
    }

    [Fact]
    public void PlanesSellOnlyAtTheirFixedPriceToEnoughCoins()
    {
        LaunchWith("{\"points\":5000}");
        PlayerProfile p = PlayerProfile.instance;
        // Only plane 3 at 5000 is allowed. Plane 3 at 500, plane 1 at 5000, and plane 4 at 20000
        // with 5000 coins are all refused, and the refused buy changes nothing.
        Assert.True(p.CanBuyPlane(3, 5000));
        Assert.False(p.CanBuyPlane(3, 500));
        Assert.False(p.CanBuyPlane(1, 5000));
        Assert.False(p.CanBuyPlane(4, 20000));
        Assert.False(p.BuyPlane(4, 20000));
        Assert.Equal(5000, p.Points);
        Assert.Equal(0, p.NumUnlockedPlanes);
    }

    [Fact]
    public void DaysPlayedStreakStartsGrowsOnTheNextDayAndRestartsWhenBroken()
    {
        // An empty profile starts the streak at 1; a last date of today keeps 3, yesterday grows
        // it to 4, and three days ago restarts it at 1.
        Assert.Equal(1, Streak("{}"));
        Assert.Equal(3, Streak(0));
        Assert.Equal(4, Streak(1));
        Assert.Equal(1, Streak(3));
    }

    int Streak(int daysAgo)
    {
        // The date is written in the current culture's short format.
        return Streak("{\"sDaysPlayed\":3,\"YGD\":\"" + DateTime.Now.AddDays(-daysAgo).ToShortDateString() + "\"}");
    }

    int Streak(string profile)
    {
        LaunchWith(profile);
        // UpdateSubsequentDaysPlayed is private, so it is called by reflection after the launch.
        typeof(PlayerProfile).GetMethod("UpdateSubsequentDaysPlayed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PlayerProfile.instance, null);
        return PlayerProfile.instance.SubsequentDaysPlayed;
    }

    [Fact]
    public void OwningEveryPlaneReachesTheAllPlanesAchievement()
    {
        LaunchWith("{\"unlockedPlanes\":[1,2,3,4,5,6,7]}");
        AchievementsController.instance.GameEndedHandler(GameState.instance);
        // Seven unlocked plane ids are enough for achievement_planes_8 to be reported complete.
        Assert.Contains("Play Games: achievement achievement_planes_8 at 100%", Output.ToString());
    }

    [Fact]
    public void BrokenSaveLoadsAsNewProfile()
    {
        PlayerPrefs.SetString("profile", "garbage");
        Launch();
        // A profile string that is not a valid encrypted profile loads as a new profile with no
        // coins.
        Assert.Equal(0, PlayerProfile.instance.Points);
        Assert.Equal("0", Shown("Coins"));
    }
}
