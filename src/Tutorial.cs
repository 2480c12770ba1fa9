using Missiles;
using UnityEngine;

/// <summary>
/// The how-to-play screen. The player closes it; a callback given to Show runs once, after it has
/// hidden.
/// </summary>
public class Tutorial : GameMenu
{
	private System.Action onEnded;

	protected override void Start()
	{
		base.Start();
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (Settings.instance.ExternalControllerEnabled && Input.GetButtonUp("Submit"))
		{
			if (!animating)
			{
				SoundController.instance.PlayClick();
			}
			OnClose();
		}
	}

	public void Show(System.Action onEnded)
	{
		this.onEnded = onEnded;
		Show();
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		base.Show();
	}

	public void OnClose()
	{
		if (animating)
		{
			return;
		}

		Hide();
	}

	protected override void OnHidden()
	{
		gameObject.SetActive(false);

		System.Action ended = onEnded;
		onEnded = null;
		if (ended != null)
		{
			ended();
		}
	}
}
