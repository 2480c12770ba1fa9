using UnityEngine;

/// <summary>
/// Holds one GameParams per game mode and hands out the current mode's.
/// </summary>
public class GameParamsProvider : MonoBehaviour
{
    public static GameParamsProvider instance;

    public GameParams normalParams;
    public GameParams fastParams;

    private GameMode gameMode;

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

    public void SetGameMode (GameMode gameMode)
    {
        this.gameMode = gameMode;
    }

    public GameParams Params
    {
        get
        {
            return gameMode == GameMode.Fast ? fastParams : normalParams;
        }
    }
}
