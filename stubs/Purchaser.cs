// Stands in for the app store's billing service: it answers unpaid, so no purchase and no restore ever completes.
using UnityEngine;

public class Purchaser : MonoBehaviour
{
	//! EStoreProduct の順の価格表示
	protected static readonly string[] cPrices = { "$1.99" };

	public string GetProductPrice(EStoreProduct product)
	{
		return cPrices[(int)product];
	}

	public void Buy(EStoreProduct product)
	{
		Debug.Log("Purchaser: the store did not complete the purchase of " + product);
	}

	public void RestorePurchases()
	{
		Debug.Log("Purchaser: the store did not complete the restore; no purchase found");
	}
}
