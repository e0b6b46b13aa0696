// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo)
// and the Play Store behind it. The store sells the products of catalogue.json beside this assembly. A purchase
// is not paid, and so fails, unless a test's own call has set GoogleIAB.testPurchasesPay; a paid purchase gets a
// receipt (originalJson and signature) and stays owned until it is consumed. Owned purchases and the receipts
// issued are kept in google_play_store.json in the data folder. Answers come as GoogleIABManager's events on a
// later frame.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

public class GoogleIAB
{
	// Off unless a test sets it: then purchases are paid.
	public static bool testPurchasesPay;

	private class Store
	{
		public List<GooglePurchase> owned = new List<GooglePurchase>();
		// Signature → originalJson of every receipt this store issued.
		public Dictionary<string, string> issued = new Dictionary<string, string>();
		[JsonIgnore]
		public string path;
		[JsonIgnore]
		public bool billingReady;
	}

	private const string STORE_FILE = "google_play_store.json";

	private static Store s_store;

	// The store of the current data folder.
	private static Store CurrentStore
	{
		get
		{
			string path = PluginLoop.DataFile(STORE_FILE);
			if (s_store == null || s_store.path != path)
			{
				s_store = PluginLoop.ReadJson<Store>(path);
				s_store.path = path;
			}
			return s_store;
		}
	}

	private static void Save(Store store)
	{
		PluginLoop.WriteJson(store.path, store);
	}

	private static List<GoogleSkuInfo> ReadCatalogue()
	{
		string json = PluginLoop.ReadShipped("catalogue.json");
		return json != null ? JsonConvert.DeserializeObject<List<GoogleSkuInfo>>(json) : new List<GoogleSkuInfo>();
	}

	/// <summary>
	/// The public key is ignored here, while Prime31's plugin uses it to verify purchase
	/// signatures. Billing becomes ready on a later frame, for the store of the data folder that is
	/// current then.
	/// </summary>
	public static void init(string publicKey)
	{
		PluginLoop.Later(() =>
		{
			CurrentStore.billingReady = true;
			GoogleIABManager.RaiseBillingSupported();
		});
	}

	public static void queryInventory(string[] skus)
	{
		PluginLoop.Later(() =>
		{
			Store store = CurrentStore;
			if (!store.billingReady)
			{
				GoogleIABManager.RaiseQueryInventoryFailed("Billing is not initialized");
				return;
			}
			List<GoogleSkuInfo> catalogue = ReadCatalogue();
			List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				GoogleSkuInfo info = catalogue.Find(s => s.productId == sku);
				if (info != null)
				{
					found.Add(info);
				}
			}
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(store.owned), found);
		});
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		PluginLoop.Later(() =>
		{
			Store store = CurrentStore;
			if (!store.billingReady)
			{
				GoogleIABManager.RaisePurchaseFailed("Billing is not initialized", 6);
			}
			else if (ReadCatalogue().Find(s => s.productId == sku) == null)
			{
				GoogleIABManager.RaisePurchaseFailed("Item unavailable: " + sku, 4);
			}
			else if (store.owned.Exists(p => p.productId == sku))
			{
				GoogleIABManager.RaisePurchaseFailed("Item already owned: " + sku, 7);
			}
			else if (!testPurchasesPay)
			{
				GoogleIABManager.RaisePurchaseFailed("The purchase was not paid: " + sku, 1);
			}
			else
			{
				GooglePurchase purchase = Issue(store, sku, developerPayload);
				Debug.Log("Google Play: purchased " + sku);
				GoogleIABManager.RaisePurchaseSucceeded(purchase);
			}
		});
	}

	private static GooglePurchase Issue(Store store, string sku, string developerPayload)
	{
		Dictionary<string, object> receipt = new Dictionary<string, object>
		{
			{ "orderId", "GPA." + RandomNumberGenerator.GetInt32(1000, 10000) + "-" + RandomNumberGenerator.GetInt32(1000, 10000) + "-" + RandomNumberGenerator.GetInt32(1000, 10000) },
			{ "packageName", Application.bundleIdentifier },
			{ "productId", sku },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseState", 0 },
			{ "developerPayload", developerPayload },
			{ "purchaseToken", Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)) }
		};
		GooglePurchase purchase = new GooglePurchase
		{
			productId = sku,
			originalJson = JsonConvert.SerializeObject(receipt),
			signature = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
		};
		store.owned.Add(purchase);
		store.issued[purchase.signature] = purchase.originalJson;
		Save(store);
		return purchase;
	}

	public static void consumeProduct(string sku)
	{
		PluginLoop.Later(() =>
		{
			Store store = CurrentStore;
			GooglePurchase purchase = store.owned.Find(p => p.productId == sku);
			if (!store.billingReady)
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("Billing is not initialized");
			}
			else if (purchase == null)
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
			}
			else
			{
				store.owned.Remove(purchase);
				Save(store);
				GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
			}
		});
	}

	// Asked by the PlayFab stand-in: whether this store issued the receipt with that signature.
	internal static bool IsIssuedReceipt(string originalJson, string signature)
	{
		string issuedJson;
		return signature != null && CurrentStore.issued.TryGetValue(signature, out issuedJson) && issuedJson == originalJson;
	}
}

public class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	// Billing is always supported here, so this one never fires.
#pragma warning disable 0067
	public static event Action<string> billingNotSupportedEvent;
#pragma warning restore 0067
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaiseQueryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null)
		{
			queryInventoryFailedEvent(error);
		}
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error, response);
		}
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			consumePurchaseSucceededEvent(purchase);
		}
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
		{
			consumePurchaseFailedEvent(error);
		}
	}
}

public class GooglePurchase
{
	public string productId { get; set; }
	public string originalJson { get; set; }
	public string signature { get; set; }
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string title { get; set; }
	public string description { get; set; }
	public string price { get; set; }
	public long priceAmountMicros { get; set; }
	public string priceCurrencyCode { get; set; }
	public string type { get; set; }
}
