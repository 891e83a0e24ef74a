/// <summary>
/// Fake store that always reports billing as supported and makes purchases succeed at once without
/// a receipt. Queried ids get demo prices in order, such as "1$" and "2$".
/// </summary>
public class StubBilling : BaseBilling
{
	public override bool BillingIsSupported()
	{
		return true;
	}

	public override void Purchase(string id)
	{
		CallPurchaseSuccess(id);
	}

	public override void QueryProducts(string[] ids)
	{
		float[] demoPrices = new float[]{1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000};

		Products.Clear();
		int i = 0;
		foreach(var id in ids)
		{
			Products.Add(new ProductInfo(){ID = id, Price = demoPrices[i++] + "$"});
		}
	}
}
