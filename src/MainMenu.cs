/*
 * Runs the title screen. It shows the best score for each mode, the coin count and the sound state
 * from the player profile and settings. Its buttons lead to play, shop, options, achievements,
 * leaderboards, a social page and the rewarded-ad coin offer. Every few seconds it checks whether
 * a rewarded ad is ready and lights or dims the add-coins button. An external controller can start
 * a game or buy the shown plane, step through planes and toggle the mode. A privacy policy pop-up
 * opens one second after start if it hasn't been accepted.
 */
using System.Collections;
using Missiles;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : GameMenu
{
	public ToggleButton soundButton;
	public Text normalBestScoreText;
	public Text fastBestScoreText;
	public Text pointsText;
	public OptionsMenu optionsMenu;
	public ShopMenu shopMenu;
	public PopUp loginImposiblePopUp;
	public PopUp adCoinsPopUp;
	public AdNotReadyPopUp adNotReadyPopUp;
	public GameModeChooser gameModeChooser;
	public GameObject cloudsHighScreen;
	public GameObject cloudsShortScreen;
	public AddCoinsButton addCoinsButton;
	public PlaneChooser planeChooser;
	public FernFlowerPopUp fernFlowerPopUp;
	public PopUp privacyPolicyPopUp;

	public float checkAdInterval = 5;

	private ScreenManager screenManager;
	private WaitForSeconds checkAdIntervalWait;

	private bool showAddCoinsButton;

	protected override void Start()
	{
		base.Start();

		// A width/height ratio of 0.73 or more counts as short. For example, 1080×1440 gives 0.75
		// and picks the short-screen clouds, while 1080×1920 gives 0.5625 and picks the tall ones.
		bool shortScreen = (float)Screen.width / Screen.height >= 0.73f;
		cloudsHighScreen.gameObject.SetActive(!shortScreen);
		cloudsShortScreen.gameObject.SetActive(shortScreen);

		screenManager = ScreenManager.instance;
		PlayerProfile.ChangedListeners += UpdateUI;
		UpdateUI();

		Invoke("ShowPrivacyPolicyPopUp", 1);
	}

	private void OnEnable()
	{
		// Coroutines stop when the object is deactivated, so the ad check is restarted on every
		// enable.
		StartCoroutine(CheckRewardedAdReady(checkAdInterval));
	}

	private IEnumerator CheckRewardedAdReady(float interval)
	{
		checkAdIntervalWait = new WaitForSeconds(interval);

		while (true)
		{
			yield return checkAdIntervalWait;
			UpdateAddCoinsButton();
		}
	}

	private void Update()
	{
		// Controller input is ignored while options or shop are open, so one press never acts on
		// two menus.
		if (optionsMenu.gameObject.activeInHierarchy)
		{
			return;
		}

		if (shopMenu.gameObject.activeInHierarchy)
		{
			return;
		}

		if (!Settings.instance.ExternalControllerEnabled)
		{
			return;
		}

		if (Input.GetButtonUp("Submit"))
		{
			if (!animating)
			{
				SoundController.instance.PlayClick();

				// Submit plays if the shown plane is available and otherwise tries to buy it.
				if (planeChooser.CurrentPlaneAvailable)
				{
					OnPlay();
				}
				else
				{
					planeChooser.OnBuy();
				}
			}
		}
		else if (Input.GetAxis("Horizontal") > 0.5f)
		{
			// A stick held past 0.5 steps again only once planeChooser has stopped animating.
			if (!animating && !planeChooser.Animating && planeChooser.SelectNext())
			{
				SoundController.instance.PlayClick();
			}
		}
		else if (Input.GetAxis("Horizontal") < -0.5f)
		{
			if (!animating && !planeChooser.Animating && planeChooser.SelectPrevious())
			{
				SoundController.instance.PlayClick();
			}
		}
		else if (Input.GetButtonUp("Jump"))
		{
			if (!animating)
			{
				SoundController.instance.PlayClick();
				gameModeChooser.ToggleGameMode();
			}
		}
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		UpdateUI();

		// Paired with the removal in OnHidden, so a hidden menu stops refreshing on profile
		// changes.
		PlayerProfile.ChangedListeners += UpdateUI;

		base.Show();
	}

	protected override void OnHidden()
	{
		PlayerProfile.ChangedListeners -= UpdateUI;
		gameObject.SetActive(false);
	}

	public void OnPlay()
	{
		if (animating)
		{
			return;
		}

		screenManager.StartNewGame(gameModeChooser.GameMode);
	}

	public void OnFernFlower()
	{
		if (animating)
		{
			return;
		}

		fernFlowerPopUp.Show();
	}

	public void OnAchievements()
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
			AchievementsController.instance.ShowAchievements();
		}
	}

	public void OnFacebook()
	{
		if (animating)
		{
			return;
		}

		Application.OpenURL("https://www.facebook.com/ExampleGamesStudio");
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
			SocialController.instance.ShowLeaderboard();
		}
	}

	public void OnOptions()
	{
		if (animating)
		{
			return;
		}

		optionsMenu.Show();
	}

	public void OnShop()
	{
		if (animating)
		{
			return;
		}

		shopMenu.Show();
	}

	public void OnSound()
	{
		if (animating)
		{
			return;
		}

		Settings.instance.ToggleSoundEnabled();
		UpdateUI();
	}

	public void OnAddCoins()
	{
		if (AdsManager.instance.IsRewardedAdReady())
		{
			adCoinsPopUp.Show();
		}
		else
		{
			// The not-ready pop-up shows a countdown only when the next ad is still some seconds
			// away.
			adNotReadyPopUp.Show(Settings.instance.GetSecondsToNextAd() > 0);
		}

		UpdateAddCoinsButton();
	}

	public void OnDeleteCloudSave()
	{
		PlayerProfile.instance.DeleteCloudSave();
	}

	private void UpdateUI()
	{
		soundButton.Toggled = Settings.instance.SoundEnabled;
		normalBestScoreText.text = PlayerProfile.instance.BestNormalScore.ToString();
		fastBestScoreText.text = PlayerProfile.instance.BestFastScore.ToString();
		pointsText.text = PlayerProfile.instance.Points.ToString();
		UpdateAddCoinsButton();
	}

	private void ShowPrivacyPolicyPopUp()
	{
		if (!Settings.instance.PrivacyPolicyAccepted)
		{
			privacyPolicyPopUp.Show();
		}
	}

	private void UpdateAddCoinsButton()
	{
		addCoinsButton.SetActive(AdsManager.instance.IsRewardedAdReady());
	}
}
