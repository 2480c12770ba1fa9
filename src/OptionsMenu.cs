/*
 * Options screen for sound, input type, sign-in, tutorial, privacy policy and purchase restore.
 * Each Show refreshes it from settings and sign-in status, and sign-in events received while
 * enabled update it too. It registers a back handler with the screen manager; that handler closes
 * the tutorial first if it is open and otherwise closes the menu. Actions are ignored while the
 * hide animation runs.
 */
using Missiles;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : GameMenu 
{
	public ToggleButton soundButton;
	public StateButton inputButton;
	public ToggleButton loginButton;
	public Text loginText;
	public GameObject loginGroup;
	public GameObject restorePurchasesGroup;
	public Tutorial tutorial;
	public PopUp privacyPolicyPopUp;

	protected override void Start ()
	{
		base.Start();

		// The login group is always shown and the restore-purchases group always hidden here.
		loginGroup.SetActive(true);
		restorePurchasesGroup.SetActive(false);

		UpdateUI();
		gameObject.SetActive(false);
	}

	public void OnEnable()
	{
		SocialController.LoginChangedListeners += OnLoginChanged;
	}

	public void OnDisable()
	{
		SocialController.LoginChangedListeners -= OnLoginChanged;
	}

	private void OnLoginChanged(bool loggedIn)
	{
		loginButton.Toggled = loggedIn;
		// When signed in, the label offers log out; otherwise it offers log in.
		loginText.text = Dictionary.instance.Get(loggedIn ? Dictionary.LOG_OUT : Dictionary.LOG_IN);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		// The back delegate is registered on each Show and removed when back or OnClose closes the
		// menu.
		ScreenManager.instance.SetBackDelegate(OnBack);
		UpdateUI();

		base.Show();
	}

	private void OnBack()
	{
		if (tutorial.gameObject.activeSelf)
		{
			tutorial.Hide();
		}
		else
		{
			ScreenManager.instance.RemoveBackDelegate(OnBack);
			Hide();
		}
	}

	private void UpdateUI()
	{
		soundButton.Toggled = Settings.instance.SoundEnabled;
		// An int-based enum's hash code is its underlying value, so the button image index follows
		// enum order. StateButton clamps any value outside its list.
		inputButton.StateId = Settings.instance.InputType.GetHashCode();
		OnLoginChanged(SocialController.instance.LoggedIn);
	}

	protected override void OnHidden()
	{
		gameObject.SetActive(false);
	}

	public void OnClose()
	{
		if (animating)
		{
			return;
		}

		ScreenManager.instance.RemoveBackDelegate(OnBack);
		Hide();
	}

	public void OnSound()
	{
		if (animating)
		{
			return;
		}

		Settings.instance.ToggleSoundEnabled();
		soundButton.Toggled = Settings.instance.SoundEnabled;
	}

	public void OnLogin()
	{
		if (animating)
		{
			return;
		}

		if (SocialController.instance.LoggedIn)
		{
			SocialController.instance.Logout();
		}
		else
		{
			SocialController.instance.Login();
		}
	}

	public void OnTutorial()
	{
		if (animating)
		{
			return;
		}

		tutorial.Show();
	}

	public void OnInput()
	{
		if (animating)
		{
			return;
		}

		// Touch and Buttons switch to each other; any other value is set to Joystick.
		if (Settings.instance.InputType == Settings.InputTypes.Touch)
		{
			Settings.instance.InputType = Settings.InputTypes.Buttons;
		}
		else if (Settings.instance.InputType == Settings.InputTypes.Buttons)
		{
			Settings.instance.InputType = Settings.InputTypes.Touch;
		}
		else
		{
			Settings.instance.InputType = Settings.InputTypes.Joystick;
		}

		inputButton.StateId = Settings.instance.InputType.GetHashCode();
	}

	public void OnPrivacyPolicy()
	{
		if (animating)
		{
			return;
		}

		privacyPolicyPopUp.Show();
	}

	public void OnRestorePurchases()
	{
		if (animating)
		{
			return;
		}

		IAPManager.instance.RestorePurchases();
	}
}
