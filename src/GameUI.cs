/*
 * Drives the in-game HUD, showing elapsed time and stars collected. It shows or hides itself and
 * the pause button as the game state changes, and flashes a fading bonus label. It listens to
 * GameState events: the bonus listener is added in Start, and the change and state listeners
 * follow OnEnable and OnDisable. The pause button, and the Cancel button on an external
 * controller, switch between paused and running.
 */
using System.Text;
using Missiles;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : GameMenu 
{
	public Text timeText;
	public Text starsText;
	public Button pauseButton;
	public Text bonusText;
	public float bonusFadeDelay = 1;
	public float bonusFadeTime = 1;

	private GameState gameState;

	protected override void Start () 
	{
		base.Start ();
		gameState = GameState.instance;
		GameState.StateChangedListeners += OnStateChanged;
		GameState.BonusChangedListeners += OnBonusChanged;
		OnBonusTextAlphaChange(0);
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (GameState.instance.State != GameState.States.Running)
		{
			return;
		}

		if (!Settings.instance.ExternalControllerEnabled)
		{
			return;
		}

		if (Input.GetButtonUp("Cancel"))
		{
			if (!animating)
			{
				SoundController.instance.PlayClick();
			}
			OnPause();
		}
	}

	private void OnStateChanged(GameState.States state)
	{
		// Any state other than Ready or Tutorial first brings the HUD fully in if it is inactive
		// or still mostly transparent (alpha below 0.9). That path skips the per-state handling
		// below.
		if (state != GameState.States.Ready && state != GameState.States.Tutorial 
			&& (!gameObject.activeSelf || canvasGroup.alpha < 0.9f))
		{
			Show();
			return;
		}

		if (state == GameState.States.Running)
		{
			ShowPauseButton();
		}
		else if (state == GameState.States.Ready)
		{
			// Ready hides the whole HUD, not just the pause button.
			Hide();
		}
		else if (state == GameState.States.Paused || state == GameState.States.Ended)
		{
			HidePauseButton();
		}
		else
		{
			// Reached by Tutorial and by any state not handled above.
			Show();
		}
	}

	[ContextMenu("Bonus Changed")]
	private void OnBonusChanged()
	{
		bonusText.text = "+" + gameState.RecentBonusScore;
		OnBonusTextAlphaChange(1);
		// The label appears at full alpha, holds for bonusFadeDelay seconds and then fades over
		// bonusFadeTime. Unlike the menu tweens, this one follows time scale. When it completes,
		// the recent bonus is reset to zero.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", bonusFadeTime,
			"delay", bonusFadeDelay,
			"onupdate", "OnBonusTextAlphaChange",
			"onComplete", "OnBonusTextHidden"));
	}

	private void OnBonusTextHidden()
	{
		gameState.RecentBonusScore = 0;
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		UpdateUI();

		// Resets the pause button to visible and full size in case HidePauseButton left it faded
		// and shrunk.
		OnPauseButtonAlphaChange(1);
		pauseButton.gameObject.transform.localScale = Vector3.one;

		base.Show();
	}

	protected override void OnHidden()
	{
		gameObject.SetActive(false);
	}

	public void OnPause()
	{
		if (gameState.State == GameState.States.Running)
		{
			GameController.instance.Pause();
		}
		else if (gameState.State == GameState.States.Paused)
		{
			GameController.instance.Resume();
		}
	}

	private void OnEnable()
	{
		GameState.ChangedListeners += UpdateUI;
		GameState.StateChangedListeners += OnStateChanged;
	}

	private void OnDisable()
	{
		GameState.ChangedListeners -= UpdateUI;
		GameState.StateChangedListeners -= OnStateChanged;
	}

	private void HidePauseButton()
	{
		// While paused or ended, the pause button fades over 0.3 s and shrinks to 30% over 0.4 s.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", 0.3f,
			"onupdate", "OnPauseButtonAlphaChange",
			"ignoretimescale", true));

		iTween.ScaleTo(pauseButton.gameObject, iTween.Hash(
			"scale", new Vector3(0.3f, 0.3f, 1),
			"time", 0.4f,
			"ignoretimescale", true));
	}

	private void ShowPauseButton()
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", 0.4f,
			"onupdate", "OnPauseButtonAlphaChange",
			"ignoretimescale", true));

		iTween.ScaleTo(pauseButton.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.4f,
			"ignoretimescale", true));
	}

	private void OnPauseButtonAlphaChange(float alpha)
	{
		pauseButton.image.color = new Color(pauseButton.image.color.r, pauseButton.image.color.g, pauseButton.image.color.b, alpha);
	}

	private void OnBonusTextAlphaChange(float alpha)
	{
		Color color = bonusText.color;
		color.a = alpha;
		bonusText.color = color;
	}

	private void UpdateUI()
	{
		timeText.text = FormatTime(gameState.CurrentTime);
		starsText.text = gameState.StarsCollected.ToString();
	}

	private string FormatTime(int seconds)
	{
		StringBuilder builder = new StringBuilder();
		// Example: a CurrentTime of 125 yields 2 and "05", so "2:05".
		builder.Append(Mathf.FloorToInt(gameState.CurrentTime / 60));
		builder.Append(":");
		builder.Append((gameState.CurrentTime % 60).ToString("00"));
		return builder.ToString();
	}
}
