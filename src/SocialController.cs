using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Singleton for the Google Play Games sign-in and leaderboards. Tells listeners when the login
/// changes.
/// </summary>
public class SocialController : MonoBehaviour
{
    public delegate void LoginChanged(bool loggedIn);

    public static event LoginChanged LoginChangedListeners;

    public static SocialController instance;

    public string normalLeaderboardId = "leaderboard_normal";
    public string fastLeaderboardId = "leaderboard_fast";

    private bool loginFailed;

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

        PlayGamesPlatform.Activate();
    }

    void Start ()
    {
        Login();
    }

    public bool LoggedIn
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    /// <summary>
    /// A failed sign-in makes IsLoginImposible true until a sign-in succeeds.
    /// </summary>
    public void Login ()
    {
        Social.localUser.Authenticate(success =>
        {
            loginFailed = !success;
            DispatchLoginChanged(success);
        });
    }

    public void Logout ()
    {
        PlayGamesPlatform.Instance.SignOut();
        DispatchLoginChanged(false);
    }

    public bool IsLoginImposible ()
    {
        return loginFailed;
    }

    /// <summary>
    /// Shows all leaderboards; when not logged in, it signs in instead.
    /// </summary>
    public void ShowLeaderboard ()
    {
        if (!LoggedIn)
        {
            Login();
            return;
        }

        Social.ShowLeaderboardUI();
    }

    public void ShowLeaderboard (GameMode mode)
    {
        if (!LoggedIn)
        {
            Login();
            return;
        }

        PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardId(mode));
    }

    /// <summary>
    /// The callback gets false at once when not logged in.
    /// </summary>
    public void SubmitScore (int score, string message, GameMode mode, System.Action<bool> callback)
    {
        if (!LoggedIn)
        {
            callback(false);
            return;
        }

        Debug.Log("Submit score " + score + " (" + message + ")");
        Social.ReportScore(score, LeaderboardId(mode), callback);
    }

    private string LeaderboardId (GameMode mode)
    {
        return mode == GameMode.Fast ? fastLeaderboardId : normalLeaderboardId;
    }

    private void DispatchLoginChanged (bool loggedIn)
    {
        if (LoginChangedListeners != null) LoginChangedListeners(loggedIn);
    }
}
