/*
 * Checks that a fresh launch shows zero score and coins, that the privacy pop-up appears after
 * about a second until accepted, and that it stays away on the next launch.
 */
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void MainMenuShowsScoresCoinsAndThePrivacyPopUpUntilAccepted()
    {
        Assert.Equal("0", Shown("NormalBestScore"));
        Assert.Equal("0", Shown("Coins"));
        Assert.False(Find<PrivacyPolicyPopUp>());
        Host.Run(1.2f);
        Assert.True(Find<PrivacyPolicyPopUp>());
        Click("PrivacyPolicyPopUp.OnAccept");
        Host.Run(1f);
        Assert.False(Find<PrivacyPolicyPopUp>());
        Launch();
        Host.Run(1.2f);
        Assert.False(Find<PrivacyPolicyPopUp>());
    }
}
