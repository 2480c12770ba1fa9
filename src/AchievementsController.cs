/*
 * The controller keeps the first instance as the singleton and reports achievements after each
 * game. GameEndedHandler does nothing unless SocialController reports a login. Otherwise it reads
 * each achievement's stat, from the finished game's GameState for Score and Stars and from
 * PlayerProfile for the rest, and reports full progress for every entry whose target is reached.
 * Entries already reached are reported again after each later game. ShowAchievements either opens
 * the platform's achievements screen or starts a login instead.
 */
using UnityEngine;

/// <summary>
/// Singleton that unlocks the achievements a finished game, or the profile's totals, reach.
/// </summary>
public class AchievementsController : MonoBehaviour
{
    public enum Stat { Score, Stars, TotalStars, GamesPlayed, DaysPlayed, TotalShields, TotalSpeeds, Planes }

    [System.Serializable]
    public class Achievement
    {
        public string id;
        public Stat stat;
        public int target;

        public Achievement (string id, Stat stat, int target)
        {
            this.id = id;
            this.stat = stat;
            this.target = target;
        }
    }

    public static AchievementsController instance;

    /// <summary>
    /// Each entry unlocks once its stat is at least its target. The entries are independent, so
    /// their order doesn't matter.
    /// </summary>
    public Achievement[] achievements =
    {
        new Achievement("achievement_score_100", Stat.Score, 100),
        new Achievement("achievement_score_250", Stat.Score, 250),
        new Achievement("achievement_score_500", Stat.Score, 500),
        new Achievement("achievement_stars_25", Stat.Stars, 25),
        new Achievement("achievement_total_stars_1000", Stat.TotalStars, 1000),
        new Achievement("achievement_games_10", Stat.GamesPlayed, 10),
        new Achievement("achievement_games_100", Stat.GamesPlayed, 100),
        new Achievement("achievement_days_3", Stat.DaysPlayed, 3),
        new Achievement("achievement_days_7", Stat.DaysPlayed, 7),
        new Achievement("achievement_shields_50", Stat.TotalShields, 50),
        new Achievement("achievement_speeds_50", Stat.TotalSpeeds, 50),
        new Achievement("achievement_planes_2", Stat.Planes, 2),
        new Achievement("achievement_planes_8", Stat.Planes, 8),
    };

    void Awake ()
    {
        // The first instance becomes the singleton, and any later one destroys its whole
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called after PlayerProfile.UpdateScore, so the totals include this game.
    /// </summary>
    public void GameEndedHandler (GameState gameState)
    {
        if (!SocialController.instance.LoggedIn)
        {
            return;
        }

        foreach (Achievement achievement in achievements)
        {
            // A score of 260 reaches the 100 and 250 entries but not the 500 one.
            if (Value(achievement.stat, gameState) >= achievement.target)
            {
                // 100.0 marks the achievement completed. The null callback means the report's
                // outcome is not checked.
                Social.ReportProgress(achievement.id, 100.0, null);
            }
        }
    }

    public void ShowAchievements ()
    {
        if (!SocialController.instance.LoggedIn)
        {
            // After starting a login the method returns, so it has to be called again to open the
            // achievements screen.
            SocialController.instance.Login();
            return;
        }

        Social.ShowAchievementsUI();
    }

    private int Value (Stat stat, GameState gameState)
    {
        PlayerProfile profile = PlayerProfile.instance;
        switch (stat)
        {
            case Stat.Score: return gameState.Score;
            case Stat.Stars: return gameState.StarsCollected;
            case Stat.TotalStars: return profile.TotalStars;
            case Stat.GamesPlayed: return profile.GamesPlayed;
            case Stat.DaysPlayed: return profile.SubsequentDaysPlayed;
            case Stat.TotalShields: return profile.TotalShieldsCollected;
            case Stat.TotalSpeeds: return profile.TotalSpeedsCollected;
            // The free plane 0 is owned but not in the profile's list.
            default: return profile.NumUnlockedPlanes + 1;
        }
    }
}
