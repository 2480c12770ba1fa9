/*
 * Plays games through button clicks and stepped frames. Play starts a game past any tutorial,
 * Missile spawns a missile through the missiles manager and moves it, and Crash puts one on the
 * plane to end the game. The gameplay tests build on these helpers. They check scoring, the clock,
 * the end menu, fast mode, the star spawner's active range and turning under each input type,
 * mostly by reading shown texts and GameState.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using Missiles;
using UnityEngine;
using Xunit;

/// <summary>Plays games through the scene's buttons and frames; base of the gameplay and ads tests.</summary>
public abstract class PlayTest : GameTest
{
    protected static GameState State => GameState.instance;
    protected static Transform Plane => GameController.instance.player.transform;

    /// <summary>Starts a game from the main menu, closing the tutorial when it shows.</summary>
    protected static void Play()
    {
        Click("MainMenu.OnPlay");
        Host.Run(0.5f);
        // Unity's bool conversion of Find's result is false when no tutorial is in the scene, so
        // later games skip the close click.
        if (Find<Tutorial>())
        {
            Click("Tutorial.OnClose");
            Host.Run(0.5f);
        }
    }

    protected static GameObject Spawned(string tag)
    {
        return Object.FindObjectsOfType<CircleCollider2D>().First(c => c.CompareTag(tag)).gameObject;
    }

    /// <summary>The missiles manager spawns a missile, which is then put at the position.</summary>
    protected static void Missile(Vector3 position)
    {
        // Snapshotting the missiles first lets the new one be found as the set difference, and
        // Single throws unless exactly one appeared.
        Missile[] flying = Object.FindObjectsOfType<Missile>();
        MissilesManager.instance.gameObject.SendMessage("SpawnMissile");
        Object.FindObjectsOfType<Missile>().Except(flying).Single().transform.position = position;
    }

    /// <summary>A missile hits the plane and the end menu shows.</summary>
    protected static void Crash()
    {
        Missile(Plane.position);
        // One second covers the delay before the end menu, which is still absent 0.76 seconds
        // after a hit.
        Host.Run(1f);
    }
}

public class GameplayTests : PlayTest
{
    [Fact]
    public void GameIsPlayedToGameOver()
    {
        Click("MainMenu.OnPlay");
        Host.Run(0.5f);
        Assert.Equal((GameState.States.Tutorial, 0f), (State.State, Time.timeScale));
        Click("Tutorial.OnClose");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Running, State.State);
        Find<PowerUpManager>().SpawnPowerUp();
        Spawned("Shield").transform.position = Plane.position;
        Host.Frame();
        Missile(Plane.position);
        Host.Frame();
        // A missile that hits the plane after a shield is picked up leaves the game running and
        // gives a bonus of 5.
        Assert.Equal((GameState.States.Running, "+5"), (State.State, Shown("Bonus")));
        Host.Frame(60f);
        Assert.Equal("1:00", Shown("Time"));
        Spawned("Star").transform.position = Plane.position;
        Host.Frame();
        Assert.Equal("1", Shown("Stars"));
        Vector3 start = Plane.position;
        Host.Frame();
        float distance = Vector3.Distance(start, Plane.position);
        Spawned("Boost").transform.position = Plane.position;
        Host.Frame();
        start = Plane.position;
        Host.Frame();
        // A boost makes the plane cover 1.5 times the previous frame's distance, compared to 4
        // decimal places.
        Assert.Equal(1.5f * distance, Vector3.Distance(start, Plane.position), 4);
        Missile(Plane.position + new Vector3(30, 0));
        Missile(Plane.position + new Vector3(30, 0));
        Host.Frame();
        // Two missiles put together 30 units away earn a bonus of 10, which with the shield's 5
        // makes the 15 checked at the end.
        Assert.Equal("+10", Shown("Bonus"));
        Missile(Plane.position);
        Host.Run(0.76f);
        // 0.76 seconds after the hit the player is gone and the game has ended, but the end menu
        // is not yet shown.
        Assert.Equal((GameState.States.Ended, false, false), (State.State, (bool)Find<Player>(), (bool)Find<EndGameMenu>()));
        Assert.Contains("GameAnalytics: progression Complete Normal 85 missile", Output.ToString());
        Assert.Contains("GameAnalytics: resource Source 85 coins game game", Output.ToString());
        Host.Run(0.1f);
        // The score of 85 is the sum of 10 for the one star, 60 for the minute flown and 15 for
        // the bonuses.
        Assert.Equal(("85", "+10", "+60", "+15"), (Shown("Score"), Shown("StarsScore"), Shown("TimeScore"), Shown("BonusScore")));
    }

    [Fact]
    public void PauseStopsAndResumeRestartsTheClock()
    {
        Play();
        Host.Run(1f);
        Click("GameUI.OnPause");
        Assert.Equal((GameState.States.Paused, 0f), (State.State, Time.timeScale));
        Host.Run(3f);
        // Three paused seconds leave the clock at 0:01, and one running second then moves it to
        // 0:02.
        Assert.Equal("0:01", Shown("Time"));
        Click("GameUI.OnPause");
        Host.Run(1f);
        Assert.Equal((GameState.States.Running, 1f, "0:02"), (State.State, Time.timeScale, Shown("Time")));
    }

    [Fact]
    public void EndMenuSavesTheScoreThenRestartsOrGoesHome()
    {
        Play();
        Host.Run(1f);
        Crash();
        EndGameMenu menu = Find<EndGameMenu>();
        // The first game's score of 1 is a best, so the best-score title shows instead of the
        // plain one.
        Assert.Equal((true, false, false), (menu.bestScoreTitle.activeSelf, menu.title.activeSelf, menu.bonusGroup.activeSelf));
        Assert.Equal((1, 1), (PlayerProfile.instance.BestNormalScore, PlayerProfile.instance.Points));
        Click("EndGameMenu.OnRestart");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Running, State.State);
        Crash();
        Assert.Equal((false, true, "0"), (menu.bestScoreTitle.activeSelf, menu.title.activeSelf, Shown("Score")));
        Click("EndGameMenu.OnHome");
        Host.Run(0.5f);
        Assert.Equal(GameState.States.Ready, State.State);
        Assert.True(Find<MainMenu>());
        Thread.Sleep(100);
        Host.Frame();
        Launch();
        // After the relaunch, the best score, the coins and the two games played are read back
        // from the saved profile.
        Assert.Equal(("1", "1", 2), (Shown("NormalBestScore"), Shown("Coins"), PlayerProfile.instance.GamesPlayed));
    }

    [Fact]
    public void FastGameDoublesScoresAndCountsMissilesPastTwoInOneFrame()
    {
        Click("GameModeChooser.SelectFastGameMode");
        Play();
        Spawned("Star").transform.position = Plane.position;
        for (int i = 0; i < 4; i++)
        {
            Missile(Plane.position + new Vector3(30, 0));
        }
        Host.Frame();
        // In fast mode one star gives 20, and four missiles together in one frame give 80, for a
        // score of 100.
        Assert.Equal((20, 80, 100), (State.StarsScore, State.BonusScore, State.Score));
        Assert.Equal("+80", Shown("Bonus"));
    }

    [Fact]
    public void StarSpawnerIsActiveBetweenExclusiveEndsOrOpenAboveWithNegativeMax()
    {
        StarSpawner spawner = Find<GroupStarSpawner>();
        float Probability(int min, int max, int stars)
        {
            spawner.activeAtStars = new IntRange(min, max);
            return (float)typeof(StarSpawner).GetMethod("GetProbability", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(spawner, new object[] { stars });
        }
        // GetProbability is private and is called by reflection. With a max of -1 the range is
        // open above: 4 stars give 0, while 5 or 500 give 1. With 5 to 10, only 6 and 9 give 1,
        // and both ends give 0.
        Assert.Equal(new float[] { 0, 1, 1, 0, 1, 1, 0 }, new[] { Probability(5, -1, 4), Probability(5, -1, 5), Probability(5, -1, 500),
            Probability(5, 10, 5), Probability(5, 10, 6), Probability(5, 10, 9), Probability(5, 10, 10) });
    }

    [Fact]
    public void PlaneTurnsByButtonsJoystickOrTouch()
    {
        Settings.instance.InputType = Settings.InputTypes.Buttons;
        Play();
        Click("ButtonsInput.OnLeftButtonDown");
        Assert.Equal(3.6f, Turn(), 3);
        Click("ButtonsInput.OnLeftButtonUp");
        Click("ButtonsInput.OnRightButtonDown");
        Host.SetTouch(100);
        // In Buttons mode, a touch at x 100, which turns left once the mode is Touch, is ignored
        // in favour of the held right button.
        Assert.Equal(-3.6f, Turn(), 3);
        Click("GameUI.OnPause");
        Assert.False(Find<ButtonsInput>());
        Click("GameUI.OnPause");
        Assert.True(Find<ButtonsInput>());
        Host.SetController("pad");
        Host.SetAxis("Horizontal", -1);
        // A connected controller's horizontal axis at -1 turns the plane left by 3.6 degrees a
        // frame.
        Assert.Equal(3.6f, Turn(), 3);
        Host.SetController(null);
        Settings.instance.InputType = Settings.InputTypes.Touch;
        Assert.Equal(3.6f, Turn(), 3);
        Host.SetTouch(800);
        Assert.Equal(-3.6f, Turn(), 3);
        Click("GameUI.OnPause");
        Click("GameUI.OnPause");
        Assert.False(Find<ButtonsInput>());
    }

    static float Turn()
    {
        float heading = Plane.eulerAngles.z;
        Host.Frame();
        // DeltaAngle wraps the change into -180 to 180 degrees, so a turn across 0 reads as 3.6
        // rather than about -356.4.
        return Mathf.DeltaAngle(heading, Plane.eulerAngles.z);
    }
}
