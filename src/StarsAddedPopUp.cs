using UnityEngine.UI;

/// <summary>
/// Shows the coins just added, e.g. "+750".
/// </summary>
public class StarsAddedPopUp : PopUp
{
	public Text amountText;

	public void Show(int amount)
	{
		amountText.text = "+" + amount;
		Show();
	}
}
