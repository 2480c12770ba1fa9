/*
 * Accepting saves the consent in Settings, then hides; taps during animation are ignored.
 */
using Missiles;

public class PrivacyPolicyPopUp : PopUp
{
	public void OnAccept()
	{
		if (animating)
		{
			return;
		}

		Settings.instance.PrivacyPolicyAccepted = true;
		Hide();
	}
}
