/*
 * Runs a game round. It prepares the camera for a mode and starts play, or shows the tutorial
 * first. It routes pickups and missile hits to the managers and GameState. On game over it stops
 * spawning, moves the camera, reports the result and shows the end menu after a delay. Pausing
 * works through Time.timeScale: 0 while paused or in the tutorial, 1 while playing.
 */
using Missiles;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController instance;
    
    public Player player;
    public EndGameMenu endGameMenu;
    public Tutorial tutorial;

    [HideInInspector]
    public GameState state;

    MissilesManager missilesManager;
    StarsManager starsManager;
    CameraController cameraController;
    ReportManager reportManager;
    GameState gameState;
    GameParamsProvider paramsProvider;

    private PowerUpManager[] powerUpsManagers;

    public float cameraYOffset = -20f;
    public float endGameDelay = 0.8f;
    public float gameOverCameraSpeed = 4f;
    public Vector2 gameOverCameraOffset = new Vector2(0f, -20f);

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

    /// <summary>
    /// Start runs after every Awake, so the other managers' instance fields are already set.
    /// FindObjectsOfType returns only the active PowerUpManager components present at this point.
    /// </summary>
    void Start ()
    {
        missilesManager = MissilesManager.instance;
        starsManager = StarsManager.instance;
        powerUpsManagers = FindObjectsOfType<PowerUpManager>();
        cameraController = CameraController.instance;
        reportManager = ReportManager.instance;
        gameState = GameState.instance;
        paramsProvider = GameParamsProvider.instance;
    }

    public void PrepareGame (GameMode gameMode)
    {
        gameState.SetGameMode(gameMode);
        paramsProvider.SetGameMode(gameMode);

        // Ramps the camera speed from 1 to 20 over one second of real time. iTween calls
        // SetCameraSpeed by name on each step, so that method must keep its name.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 20f, "time", 1f,
            "onupdate", "SetCameraSpeed", "ignoretimescale", true));

        SetCameraOffset();
    }

    void SetCameraSpeed (float speed)
    {
        cameraController.speed = speed;
    }

    public void StartGame ()
    {
        Time.timeScale = 1f;

        missilesManager.Reset();
        starsManager.Reset();
        foreach (PowerUpManager powerUpManager in powerUpsManagers)
        {
            powerUpManager.Reset();
        }
        // Replaces the speed left by the PrepareGame tween with the player's speed.
        cameraController.speed = player.speed;

        // When the tutorial is due, time is frozen and spawning waits for EndTutorial, which does
        // the same restart and spawn start as the else branch.
        if (Settings.instance.ShowTutorial)
        {
            ShowTutorial();
        }
        else
        {
            gameState.Restart();
            starsManager.StartSpawning();
            missilesManager.StartSpawning();
            foreach (PowerUpManager powerUpManager in powerUpsManagers)
            {
                powerUpManager.StartSpawning();
            }
        }
    }

    public void EndGame ()
    {
        Time.timeScale = 1f;

        gameState.EndGame();

        missilesManager.Reset();
        starsManager.Reset();
        cameraController.Reset();
        player.Reset();
        foreach (PowerUpManager powerUpManager in powerUpsManagers)
        {
            powerUpManager.Reset();
        }

        ScreenManager.instance.ShowMainMenu();
    }

    public void Restart ()
    {
        player.Reset();

        SetCameraOffset();

        StartGame();
    }

    void SetCameraOffset()
    {
        // Touch input uses no vertical offset; every other input type shifts the camera by
        // cameraYOffset.
        cameraController.offset = new Vector2(0f, Settings.instance.InputType == Settings.InputTypes.Touch ? 0f : cameraYOffset);
    }

    void ShowTutorial ()
    {
        Time.timeScale = 0f;

        gameState.Tutorial();

        tutorial.Show(EndTutorial);
    }

    public void EndTutorial ()
    {
        Settings.instance.TutorialShowed();

        Time.timeScale = 1f;

        gameState.Restart();

        starsManager.StartSpawning();
        missilesManager.StartSpawning();
        foreach (PowerUpManager powerUpManager in powerUpsManagers)
        {
            powerUpManager.StartSpawning();
        }
    }

    public void Pause ()
    {
        Time.timeScale = 0f;

        gameState.Pause();
    }

    public void Resume ()
    {
        Time.timeScale = 1f;

        gameState.Resume();

        SetCameraOffset();
    }

    public void StarCollected(GameObject star)
    {
        starsManager.StarCollected(star);

        gameState.StarCollected();
    }

    public void PowerUpCollected(GameObject powerUp)
    {
        foreach (PowerUpManager powerUpManager in powerUpsManagers)
        {
            powerUpManager.PowerUpCollected(powerUp);
        }
        
        // A shield picked up while one is already active counts as an additional power-up and
        // doesn't activate again.
        if (powerUp.CompareTag("Shield"))
        {
            if (player.ShieldActive)
            {
                AdditionalPowerUpCollected();
            }
            else
            {
                player.ActivateShield();

                gameState.ShieldCollected();
            }
        }
        else if (powerUp.CompareTag("Boost"))
        {
            player.ActivateBoost();

            gameState.SpeedCollected();
        }
    }

    public void AdditionalMissilesDestroyed (int numMissiles)
    {
        gameState.AdditionalMissilesDestroyed(numMissiles);
    }

    public void AdditionalPowerUpCollected ()
    {
        gameState.AdditionalPowerUpCollected();
    }

    public void MissileDestroyed (Missile missile)
    {
        missilesManager.MissileDestroyed(missile);

        gameState.MissileDestroyed();
    }

    public void GameOver (Missile missile)
    {
        starsManager.StopSpawning();
        missilesManager.StopSpawning();
        missilesManager.SetRandomTarget();
        foreach (PowerUpManager powerUpManager in powerUpsManagers)
        {
            powerUpManager.StopSpawning();
        }

        cameraController.speed = gameOverCameraSpeed;
        cameraController.offset = gameOverCameraOffset;

        gameState.GameOver();

        // The missile that hit the player is reported by its missileName.
        reportManager.GameEnded(gameState, missile.missileName);

        // Invoke calls the method by name after endGameDelay seconds of scaled time.
        Invoke("ShowEndGameMenu", endGameDelay);
    }

    void ShowEndGameMenu ()
    {
        endGameMenu.Show();
    }
}
