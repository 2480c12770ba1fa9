/*
 * Offers coins for watching a rewarded ad. OnShowAd asks the ad manager to play one. A finished ad
 * grants the reward, records the ad time and shows the success pop-up; a closed ad shows the error
 * pop-up instead.
 */
using Missiles;
using UnityEngine;

public class AdForCoinsPopUp : PopUp
{
	public PopUp errorPopUp;
	public StarsAddedPopUp successPopUp;

	private SaltedInt amount;

	void Awake()
	{
		// The reward is 750 coins, held as a SaltedInt with a random salt from -1000 to 999.
		amount = new SaltedInt(750, Random.Range(-1000, 1000));
	}

	protected override void Start()
	{
		base.Start();
	}

	public void OnShowAd()
	{
		AdsManager.instance.ShowRewardedAd(OnAdFinished, OnAdClosed);
	}

	private void OnAdFinished()
	{
		PlayerProfile.instance.AddCoins(amount.Value);
		Settings.instance.SetAdTimeNow();
		AdsManager.instance.CanLoadAd();

		ReportManager.instance.VideoAdWatched(amount.Value);

		Hide();

		successPopUp.Show(amount.Value);
	}

	private void OnAdClosed()
	{
		AdsManager.instance.CanLoadAd();

		Hide();

		errorPopUp.Show();
	}
}
