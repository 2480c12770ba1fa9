/*
 * Tracks the chosen game mode, starting from the last one saved in settings, and slides a selector
 * marker sideways to the button of that mode. Choosing the current mode again does nothing.
 * Otherwise any running slide is stopped and a new one starts from the marker's current x, so a
 * choice made mid-slide turns the marker around smoothly.
 */
using Missiles;
using UnityEngine;

public class GameModeChooser : MonoBehaviour 
{
	public RectTransform normalGameModeButton;
	public RectTransform fastGameModeButton;
	public RectTransform gameModeSelector;
	
	public float selectorMoveTime = 0.2f;

	private GameMode currentGameMode;

	void Start () 
	{
		currentGameMode = Settings.instance.LastGameMode;
		RectTransform toButton = currentGameMode == GameMode.Normal ? normalGameModeButton : fastGameModeButton;
		OnSelectorPositionChange(toButton.position.x);
	}

	public void SelectNormalGameMode()
	{
		SelectGameMode(GameMode.Normal);
	}

	public void SelectFastGameMode()
	{
		SelectGameMode(GameMode.Fast);
	}

	public void ToggleGameMode()
	{
		SelectGameMode(currentGameMode == GameMode.Fast ? GameMode.Normal : GameMode.Fast);
	}

	private void SelectGameMode(GameMode gameMode)
	{
		if (currentGameMode == gameMode)
		{
			return;
		}

		currentGameMode = gameMode;

		RectTransform toButton = currentGameMode == GameMode.Normal ? normalGameModeButton : fastGameModeButton;

		// The time scales with the distance left, so speed stays constant. Example: buttons 200
		// apart with the marker 50 from its target gives 0.2 × 50 / 200 = 0.05 s.
		float time = selectorMoveTime * Mathf.Abs(gameModeSelector.position.x - toButton.position.x) / Mathf.Abs(normalGameModeButton.position.x - fastGameModeButton.position.x);

		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", gameModeSelector.position.x,
			"to", toButton.position.x,
			"time", time,
			"onupdate", "OnSelectorPositionChange",
			"ignoretimescale", true));
	}

	private void OnSelectorPositionChange(float x)
	{
		gameModeSelector.position = new Vector3(x, gameModeSelector.position.y, gameModeSelector.position.z);
	}

	public GameMode GameMode 
	{
		get 
		{
			return currentGameMode;
		}
	}
}
