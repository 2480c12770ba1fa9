/*
 * Tells the player that no rewarded ad is ready and can count down the time until the next one.
 * When asked to show the wait, it checks once a second and swaps to the add-coins pop-up once the
 * wait reaches zero.
 */
using System.Collections;
using Missiles;
using UnityEngine;
using UnityEngine.UI;

public class AdNotReadyPopUp : PopUp
{
	public GameObject timeTextContainer;
	public Text timeText;
	public PopUp addCoinsPopUp;

	private bool showWaitTime;
	private Coroutine checkTimeCoroutine;
	private WaitForSeconds waitForSecond = new WaitForSeconds(1);

	public void Show(bool showWaitTime)
	{
		this.showWaitTime = showWaitTime;
		Show();

		// Stops any earlier countdown so repeated Show calls never run two coroutines at once.
		StopCheckTime();

		if (showWaitTime)
		{
			checkTimeCoroutine = StartCoroutine(CheckTimePeriodically());
		}

		// This first check is immediate, so the text is correct before the first one-second tick.
		CheckTime();
	}

	private void StopCheckTime()
	{
		if (checkTimeCoroutine == null)
		{
			return;
		}

		StopCoroutine(checkTimeCoroutine);
		checkTimeCoroutine = null;
	}

	public override void Hide()
	{
		StopCheckTime();
		base.Hide();
	}

	private IEnumerator CheckTimePeriodically()
	{
		while (true)
		{
			yield return waitForSecond;
			CheckTime();
		}
	}

	private void CheckTime()
	{
		timeTextContainer.SetActive(showWaitTime);
		if (!showWaitTime)
		{
			return;
		}

		int seconds = Settings.instance.GetSecondsToNextAd();

		if (seconds <= 0)
		{
			Hide();
			addCoinsPopUp.Show();
			return;
		}

		// Example: 125 seconds gives 2 minutes and 5 seconds, and the 5 is padded to produce
		// "2:05".
		int minutes = Mathf.FloorToInt(seconds / 60.0f);
		int remainingSeconds = seconds % 60;

		string remainingSecondsString = remainingSeconds < 10 ? "0" + remainingSeconds : remainingSeconds.ToString();

		timeText.text = minutes + ":" + remainingSecondsString;
	}
}
