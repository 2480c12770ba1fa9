/*
 * Shows the end-of-game results and records the score in the player profile and achievements. From
 * here the player can restart, go home, open options or the leaderboard, or double the reward by
 * watching an ad. Leaving first lets the ad manager show an ad. The chosen command is stored, and
 * OnHidden carries it out once the hide animation ends, either at once or after that ad closes.
 * Submit and Cancel on an external controller map to restart and home.
 */
using Missiles;
using UnityEngine;
using UnityEngine.UI;

public class EndGameMenu : GameMenu
{
	public GameObject title;
	public GameObject bestScoreTitle;
	public Text scoreText;
	public Text starsScoreText;
	public Text timeScoreText;
	public GameObject bonusGroup;
	public Text bonusScoreText;
	public OptionsMenu optionsMenu;
	public PopUp loginImposiblePopUp;
	public Text coinsText;
	public GameObject doubleRewardButton;
	public GameObject rewardDoubledInfo;

	/// <summary>
	/// Set by Hide(Commands) and read in OnHidden. It defaults to Restart, the enum's first value.
	/// </summary>
	private Commands hideCommand;

	private GameState gameState;

	private enum Commands
	{
		Restart,
		Exit
	}

	protected override void Start()
	{
		base.Start();
		gameState = GameState.instance;
		// The menu stays inactive until Show is called.
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!Settings.instance.ExternalControllerEnabled)
		{
			return;
		}

		if (Input.GetButtonUp("Submit"))
		{
			// The click sound plays only when the press will be honoured, since OnRestart itself
			// ignores input while animating.
			if (!animating)
			{
				SoundController.instance.PlayClick();
			}
			OnRestart();
		}
		else if (Input.GetButtonUp("Cancel"))
		{
			if (!animating)
			{
				SoundController.instance.PlayClick();
			}
			OnHome();
		}
	}

	public override void Show()
	{
		gameObject.SetActive(true);

		UpdateScore();
		UpdateDoubleReward();
		AdsManager.instance.CanLoadAd();

		base.Show();
	}

	private void UpdateDoubleReward()
	{
		rewardDoubledInfo.SetActive(false);
		doubleRewardButton.SetActive(AdsManager.instance.IsRewardedAdReady());
	}

	private void UpdateScore()
	{
		// True when this game set a new best, which swaps the regular title for the best-score
		// title.
		bool newBestScore = PlayerProfile.instance.UpdateScore(gameState);

		AchievementsController.instance.GameEndedHandler(gameState);

		if (newBestScore)
		{
			bestScoreTitle.SetActive(true);
			title.SetActive(false);
		}
		else
		{
			title.SetActive(true);
			bestScoreTitle.SetActive(false);
		}

		scoreText.text = gameState.Score.ToString ();
		starsScoreText.text = "+" + gameState.StarsScore;
		timeScoreText.text = "+" + gameState.TimeScore;
		bonusGroup.SetActive(gameState.BonusScore > 0);
		bonusScoreText.text = "+" + gameState.BonusScore;
		coinsText.text = string.Empty + gameState.Score;
	}

	protected override void OnHidden()
	{
		if (hideCommand == Commands.Restart)
		{
			GameController.instance.Restart();
		}
		else if (hideCommand == Commands.Exit)
		{
			GameController.instance.EndGame();
		}

		gameObject.SetActive(false);
	}

	private void Hide(Commands command)
	{
		// When CanShowAd reports true, Hide is left to the AdClosed callback. Animating is set at
		// once so button presses are ignored while waiting.
		bool showingAd = AdsManager.instance.CanShowAd(AdClosed);
		hideCommand = command;
		animating = true;

		if (!showingAd)
		{
			Hide();
		}
	}

	private void AdClosed()
	{
		Hide();
	}

	public void OnHome()
	{
		if (animating)
		{
			return;
		}

		Hide(Commands.Exit);
	}

	public void OnRestart()
	{
		if (animating)
		{
			return;
		}

		Hide(Commands.Restart);
	}

	public void OnOptions()
	{
		if (animating)
		{
			return;
		}

		optionsMenu.Show();
	}

	public void OnLeaderboard()
	{
		if (animating)
		{
			return;
		}

		if (SocialController.instance.IsLoginImposible())
		{
			loginImposiblePopUp.Show();
		}
		else
		{
			SocialController.instance.ShowLeaderboard(gameState.GameMode);
		}
	}

	public void OnDoubleReward()
	{
		// Readiness is checked again because the button can still be visible after the ad stopped
		// being ready.
		if (AdsManager.instance.IsRewardedAdReady())
		{
			AdsManager.instance.ShowRewardedAd(AdFinishedHandler, AdClosedHandler);
		}
	}

	private void AdFinishedHandler()
	{
		PlayerProfile.instance.DoubleReward(gameState);
		ReportManager.instance.GameRewardDoubled(gameState);

		rewardDoubledInfo.SetActive(true);
		doubleRewardButton.SetActive(false);
	}

	/// <summary>
	/// An ad closed before finishing grants nothing and removes the button, so the offer can't be
	/// retried.
	/// </summary>
	private void AdClosedHandler()
	{
		rewardDoubledInfo.SetActive(false);
		doubleRewardButton.SetActive(false);
	}
}
