/*
 * GameState is the singleton for one game's state and score. Each state change goes through
 * SetState, which raises the static StateChangedListeners. ChangedListeners fires on each new
 * whole second, each star and each Restart, and BonusChangedListeners on each bonus. Every score
 * is scaled by the current mode's score multiplier at the moment it is read or added.
 */
using UnityEngine;

/// <summary>
/// The one game's state and score. Time counts only while Running; bonuses count only while
/// Running, so the score stays fixed once the game has ended.
/// </summary>
public class GameState : MonoBehaviour
{
    public enum States
    {
        Ready,
        Tutorial,
        Running,
        Paused,
        Ended
    }

    public delegate void StateChanged(States state);
    public delegate void Changed();

    public static GameState instance;

    /// <summary>
    /// The events are static, so listeners subscribe without a reference to the instance. With no
    /// subscribers they are null, hence the checks before raising.
    /// </summary>
    public static event StateChanged StateChangedListeners;
    public static event Changed ChangedListeners;
    public static event Changed BonusChangedListeners;

    public int pointsPerStar = 10;
    public int pointsPerSecond = 1;
    public int pointsPerMissile = 5;
    public int pointsPerAdditionalMissile = 10;
    public int pointsPerAdditionalPowerUp = 5;

    private float time;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update ()
    {
        if (State != States.Running)
        {
            return;
        }

        time += Time.deltaTime;
        // Time 2.97 floors to 2. At 3.01 the next frame sets CurrentTime to 3 and fires
        // ChangedListeners once.
        int seconds = Mathf.FloorToInt(time);
        if (seconds != CurrentTime)
        {
            CurrentTime = seconds;
            DispatchChanged();
        }
    }

    public void SetGameMode (GameMode gameMode)
    {
        GameMode = gameMode;
    }

    public void Tutorial ()
    {
        SetState(States.Tutorial);
    }

    /// <summary>
    /// Starts a new game from zero.
    /// </summary>
    public void Restart ()
    {
        // Restart leaves GameMode as it was. Changed fires after the state is Running, so
        // listeners see fresh zeros in a running game.
        time = 0f;
        CurrentTime = 0;
        StarsCollected = 0;
        NumShieldsCollected = 0;
        NumSpeedsCollected = 0;
        BonusScore = 0;
        RecentBonusScore = 0;
        RewardDoubled = false;

        SetState(States.Running);
        DispatchChanged();
    }

    public void Pause ()
    {
        SetState(States.Paused);
    }

    public void Resume ()
    {
        SetState(States.Running);
    }

    public void GameOver ()
    {
        SetState(States.Ended);
    }

    public void EndGame ()
    {
        SetState(States.Ready);
    }

    public void StarCollected ()
    {
        StarsCollected++;
        DispatchChanged();
    }

    public void ShieldCollected ()
    {
        NumShieldsCollected++;
    }

    public void SpeedCollected ()
    {
        NumSpeedsCollected++;
    }

    public void MissileDestroyed ()
    {
        AddBonus(pointsPerMissile);
    }

    public void AdditionalMissilesDestroyed (int numMissiles)
    {
        AddBonus(numMissiles * pointsPerAdditionalMissile);
    }

    public void AdditionalPowerUpCollected ()
    {
        AddBonus(pointsPerAdditionalPowerUp);
    }

    void AddBonus (int points)
    {
        if (State != States.Running)
        {
            return;
        }

        // Each addition is scaled and rounded on its own: a missile's 5 points adds 10 in fast
        // mode (×2) and 5 in normal mode.
        int scaled = Scale(points);
        BonusScore += scaled;
        RecentBonusScore += scaled;
        if (BonusChangedListeners != null) BonusChangedListeners();
    }

    void SetState (States state)
    {
        State = state;
        if (StateChangedListeners != null) StateChangedListeners(state);
    }

    void DispatchChanged ()
    {
        if (ChangedListeners != null) ChangedListeners();
    }

    /// <summary>
    /// Points times this game mode's score multiplier.
    /// </summary>
    int Scale (int points)
    {
        // This reads GameParamsProvider's current Params on every call, so it needs that singleton
        // in place, and scores follow the mode set there.
        return Mathf.RoundToInt(points * GameParamsProvider.instance.Params.scoreMultiplier);
    }

    public States State { get; private set; }

    public GameMode GameMode { get; private set; }

    public int CurrentTime { get; private set; }

    public int StarsCollected { get; private set; }

    public int NumShieldsCollected { get; private set; }

    public int NumSpeedsCollected { get; private set; }

    public int BonusScore { get; private set; }

    public int RecentBonusScore { get; set; }

    public bool RewardDoubled { get; set; }

    public int StarsScore
    {
        get { return Scale(StarsCollected * pointsPerStar); }
    }

    public int TimeScore
    {
        get { return Scale(CurrentTime * pointsPerSecond); }
    }

    /// <summary>
    /// With 12 stars, 30 seconds and 15 bonus at ×1, the score is 120 + 30 + 15 = 165.
    /// </summary>
    public int Score
    {
        get { return StarsScore + TimeScore + BonusScore; }
    }
}
