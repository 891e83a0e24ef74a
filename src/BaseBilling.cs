/*
 * Shared base for store backends. It holds the queried product list, a lookup by id and the result
 * events that BillingManager subscribes to. Subclasses override Init, QueryProducts, Purchase and
 * Consume and report back through the events. By default it reports billing as unsupported and
 * says items need no consuming.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseBilling
{
	public System.Action<bool>	OnQueryFinished;
	public System.Action<ProductInfo, string, string, string>	OnPurchaseSucceeded;
	public System.Action<int, string>	OnPurchaseFailed;

	public System.Action<ProductInfo, string, string, string>	OnConsumeSucceeded;
	public System.Action<string>	OnConsumeFailed;

	public List<ProductInfo> Products = new List<ProductInfo>(10);

	public BaseBilling()
	{
		CurrentlyPurchasing = string.Empty;
	}

	public ProductInfo FindProduct(string id)
	{
		// Returns the first product whose ID matches, or null when no product matches, for example
		// before any query.
		return Products.Find((ProductInfo a) => {return a.ID == id;} );
	}

	public string CurrentlyPurchasing{get;protected set;}

	public virtual bool BillingIsSupported()
	{
		return false;
	}

	public virtual bool ShouldConsumeItems()
	{
		return false;
	}

	public virtual	void	Init(string key)
	{
	}		

	public virtual	void	QueryProducts(string[] ids)
	{
	}

	public virtual	void	Purchase(string id)
	{
	}

	public virtual	void	Consume(string id)
	{
	}

	/// <summary>
	/// The product passed to OnPurchaseSucceeded is null if the id was never queried; receipt and
	/// signature default to null.
	/// </summary>
	protected void	CallPurchaseSuccess(string id, string reciept = null, string signature = null)
	{
		var product = FindProduct(id);
		if (OnPurchaseSucceeded != null)
			OnPurchaseSucceeded(product, id, reciept, signature);
	}
}
