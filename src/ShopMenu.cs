/// <summary>
/// The store: each product button passes its product id to OnBuy.
/// </summary>
public class ShopMenu : PopUp
{
	public void OnBuy(string productId)
	{
		if (animating)
		{
			return;
		}

		IAPManager.instance.BuyProduct(productId);
	}
}
