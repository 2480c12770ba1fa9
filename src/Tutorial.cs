using Missiles;
using UnityEngine;

/// <summary>
/// The how-to-play screen. The player closes it; a callback given to Show runs once, after it has
/// hidden.
/// </summary>
public class Tutorial : PopUp
{
	private System.Action onEnded;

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

	protected override void OnHidden()
	{
		base.OnHidden();

		System.Action ended = onEnded;
		onEnded = null;
		if (ended != null)
		{
			ended();
		}
	}
}
