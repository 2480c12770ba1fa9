using UnityEngine;

/// <summary>
/// A menu that shows and hides itself; hidden once Start has run.
/// </summary>
public class PopUp : GameMenu
{
	protected override void Start()
	{
		base.Start();
		gameObject.SetActive(false);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		base.Show();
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

		Hide();
	}
}
