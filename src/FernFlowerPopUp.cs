/*
 * A pop-up that, on confirm, hides itself, opens a store page and records in settings that the
 * link was clicked.
 */
using Missiles;
using UnityEngine;

public class FernFlowerPopUp : PopUp
{
	protected override void Start()
	{
		base.Start();
	}

	public void OnConfirm()
	{
		Hide();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.fernflower");
		Settings.instance.FernFlowerClicked = true;
	}

	public void OnCancel()
	{
		Hide();
	}
}
