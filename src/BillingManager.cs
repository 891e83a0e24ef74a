/*
 * Creates a billing backend, which is always StubBilling here, and routes its events to its own
 * handlers. It then initialises the backend with the platform key and queries the inspector-listed
 * product ids. Listeners are attached before Init, so no early callback is lost. When the backend
 * says items must be consumed, a purchase success triggers Consume first, and the public success
 * event fires only after consumption succeeds. Default prices come from the inspector list when
 * the store has not answered.
 */
using System.Collections.Generic;
using UnityEngine;

public class BillingManager : Singleton<BillingManager>
{
	public System.Action<bool>	OnQueryFinished;
	public System.Action<ProductInfo, string, string, string>	OnPurchaseSucceeded;
	public System.Action<int, string>	OnPurchaseFailed;

	[SerializeField] PlatformString PublicKey;

	[SerializeField] List<ProductData> ProductDatas;

	/// <summary>
	/// Built once, on the first QueryProducts call, from ProductDatas; later changes to
	/// ProductDatas are not reflected.
	/// </summary>
	string[] ProductIDs;

	BaseBilling Billing;

	[SerializeField] StartupMode InitTime = StartupMode.Awake;


	void Awake()
	{
		if (InitTime == StartupMode.Awake)
			Init();
	}

	void Start()
	{
		if (InitTime == StartupMode.Start)
			Init();
	}

	public void Init()
	{
		if (Billing != null)
		{
			Log.Error("Can't initialize billing - already initialized", collectStatistics: true);
			return;
		}

		Billing = CreateBilling();
		SetEventListeners();
		Billing.Init(PublicKey.Value);

		QueryProducts();
	}

	/// <summary>
	/// Returns 0 for an unknown id; the missing entry is only logged in Sandbox mode.
	/// </summary>
	public float GetDefaultPrice(string id)
	{
		var data = ProductDatas.Find((ProductData a) => {return a.ID == id;} );
		if (data != null)
			return data.DefaultPrice;
		else
		if (Singleton<PlayModeManager>.Instance.Mode == PlayMode.Sandbox)
			Log.Error("Couldn't find default price for " + id, collectStatistics: true);
		return 0;
	}

	/// <summary>
	/// Uses the inspector price, for example DefaultPrice 4.99 gives "$4.99"; an unknown id returns
	/// defaultResult, "???" by default.
	/// </summary>
	public string GetDefaultPriceString(string id, string defaultResult = "???")
	{
		var data = ProductDatas.Find((ProductData a) => {return a.ID == id;} );
		if (data != null)
			return data.Price;
		else
		if (Singleton<PlayModeManager>.Instance.Mode == PlayMode.Sandbox)
			Log.Error("Couldn't find default price for " + id, collectStatistics: true);
		return defaultResult;
	}

	public void	QueryProducts()
	{
		if (ProductIDs == null)
		{
			ProductIDs = new string[ProductDatas.Count];
			for(int i = 0; i < ProductDatas.Count; ++i)
			{
				ProductIDs[i] = ProductDatas[i].ID;
			}
		}

		Billing.QueryProducts(ProductIDs);
	}

	/// <summary>
	/// Returns null before Init or when the backend has no product with that id.
	/// </summary>
	public ProductInfo GetProduct(string id)
	{
		if (Billing == null)
			return null;

		return Billing.FindProduct(id);
	}

	/// <summary>
	/// A true result only means the request was handed to the backend; the outcome arrives through
	/// OnPurchaseSucceeded or OnPurchaseFailed.
	/// </summary>
	public bool	Purchase(string id)
	{
		if (Billing == null)
		{
			Log.Error("Shop is not initialized!", collectStatistics: true);
			return false;
		}
		if (Billing.BillingIsSupported() == false)
		{
			Log.Error("Billing is unavailible", collectStatistics: true);
			return false;
		}

		Billing.Purchase(id);
		return true;
	}

	BaseBilling	CreateBilling()
	{
				Log.Warning("Couldn't find billing for current platform: " + Application.platform + ", using stub billing instead", collectStatistics: true);
				return new StubBilling();
	}

	void	SetEventListeners()
	{
		Billing.OnQueryFinished += QueryFinished;
		Billing.OnPurchaseSucceeded += PurchaseSucceeded;
		Billing.OnPurchaseFailed += PurchaseFailed;
		Billing.OnConsumeSucceeded += ConsumeSucceeded;
		Billing.OnConsumeFailed += ConsumeFailed;
	}

	void	QueryFinished(bool success)
	{
		if (OnQueryFinished != null)
			OnQueryFinished(success);
	}

	/// <summary>
	/// For consumable stores, success is held back until ConsumeSucceeded, so listeners see a
	/// purchase only once it is consumed.
	/// </summary>
	void PurchaseSucceeded(ProductInfo product, string productID, string reciept, string signature)
	{
		if (Billing.ShouldConsumeItems() == true)
		{
			Billing.Consume(productID);
		}
		else
		if (OnPurchaseSucceeded != null)
			OnPurchaseSucceeded(product, productID, reciept, signature);
	}

	void PurchaseFailed(int code, string info)
	{
		if (OnPurchaseFailed != null)
			OnPurchaseFailed(code, info);
	}

	void ConsumeSucceeded(ProductInfo product, string productID, string reciept, string signature)
	{
		if (Billing.ShouldConsumeItems() == true
			&& OnPurchaseSucceeded != null)
			OnPurchaseSucceeded(product, productID, reciept, signature);
	}

	/// <summary>
	/// A consume failure is reported as a purchase failure with code -1, because consumption is
	/// part of the purchase flow.
	/// </summary>
	void ConsumeFailed(string info)
	{
		if (Billing.ShouldConsumeItems() == true
			&& OnPurchaseFailed != null)
			OnPurchaseFailed(-1, info);
	}

	[System.Serializable] class ProductData
	{
		public float DefaultPrice;
		public string ID = "com.company.id";

		/// <summary>
		/// "n2" gives two decimals with culture group separators; for example, 1234.5 becomes
		/// "$1,234.50" in an en-US culture.
		/// </summary>
		public string Price{ get { return "$" + DefaultPrice.ToString("n2"); } }
	}
}
