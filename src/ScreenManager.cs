using Missiles;
using UnityEngine;

/// <summary>
/// Switches between the main menu and the game, and runs the latest back delegate on the back key.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public static ScreenManager instance;

    public MainMenu mainMenu;

    private System.Action backDelegate;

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
        if (Input.GetKeyDown(KeyCode.Escape) && backDelegate != null)
        {
            backDelegate();
        }
    }

    public void ShowMainMenu ()
    {
        mainMenu.Show();
    }

    public void StartNewGame (GameMode mode)
    {
        Settings.instance.LastGameMode = mode;
        mainMenu.Hide();
        GameController.instance.PrepareGame(mode);
        GameController.instance.StartGame();
    }

    public void SetBackDelegate (System.Action backDelegate)
    {
        this.backDelegate = backDelegate;
    }

    /// <summary>
    /// Clears the delegate only if it is the one set last.
    /// </summary>
    public void RemoveBackDelegate (System.Action backDelegate)
    {
        if (this.backDelegate == backDelegate)
        {
            this.backDelegate = null;
        }
    }
}
