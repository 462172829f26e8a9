/*
 * Sets up Unity IAP with subscription products and passes store events on to SubscriptionManager.
 * InitializePurchasing registers product ids from HighlightsAbTest (the Google list on Android,
 * otherwise the Apple list plus DiscountManager's products) and hands itself to UnityPurchasing as
 * the listener. OnInitialized then fills the static controller and extension provider, and
 * IsInitialized checks these before any buy, restore, receipt or price call. ProcessPurchase
 * confirms each purchase to the store at once. A coroutine then waits for remote configuration,
 * records the product name once, and reports whether the bought id matches the current product or
 * discount product. Restores run only on iOS and macOS, by refreshing the Apple receipt.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using GalraNix;

public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static, so every Purchaser instance shares the same store handles; both stay null until
	/// OnInitialized assigns them.
	/// </summary>
	private static IStoreController					m_StoreController;
	private static IExtensionProvider				m_StoreExtensionProvider;
    
	private static Action<string>					m_FirstStringCallback;
	private static Action							m_FirstCallback;
	private static Action<string>					m_SecondStringCallback;
	private static Action							m_SecondCallback;

	[DllImport("__Internal")]
	private static extern void iOSNativeLog(string message);

	/// <summary>
	/// PlayerPrefs key holding how many distinct product ids TrackPurchasedItemName has recorded so
	/// far.
	/// </summary>
	private string									INCREMENTAL_NUMBER_OF_IAP_TRACKED_TAG = "INCREMENTAL_NUMBER_OF_IAP_TRACKED_TAG";

	public void InitializePurchasing() 
	{
		// Once OnInitialized has run, repeat calls return here; a call made while initialization
		// is still pending goes on and builds again.
		if (IsInitialized()) 
		{
			return;
		}

		Debug.Log ("Initializing purchases");

		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

		// Both A/B lists are dictionaries whose values are the store product ids.
		var appleProductIds = HighlightsAbTest.GetInstance().appleProductIds;
		var googleProductIds = HighlightsAbTest.GetInstance().googleProductIds;
		var discountSegments = DiscountManager.GetInstance ().products;

		if (Application.platform == RuntimePlatform.Android) 
		{
			foreach (var productId in googleProductIds)
			{
				builder.AddProduct (productId.Value, ProductType.Subscription, new IDs
					{
						{productId.Value, "GooglePlay"}
					});
			}
		}
		else
		{
			foreach (var productId in appleProductIds)
			{
				builder.AddProduct (productId.Value, ProductType.Subscription, new IDs
					{
						{productId.Value, "AppleAppStore"}
					});
			}

			// Discount products are registered only on the non-Android branch, always as Apple App
			// Store subscriptions.
			foreach (var discountSegment in discountSegments) 
			{
				var productId = discountSegment.Value.ProductId;
				builder.AddProduct (productId, ProductType.Subscription, new IDs
					{
						{productId, "AppleAppStore"}
					});
			}
		}

		// Initialization is asynchronous; the outcome arrives later through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize (this, builder);
	}

	public bool IsInitialized() 
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Only starts the purchase; the result comes back through ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void BuySubscription(string productId)
	{
		if (IsInitialized()) 
		{
			var product = m_StoreController.products.WithID (productId);

			if (product != null && product.availableToPurchase) 
			{
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase (product);
			} 
			else 
			{
				// Nothing is reported to SubscriptionManager on this branch, only logged.
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		} 
		else 
		{
			Debug.Log ("BuyProductID FAIL. Not initialized.");
			// The not-initialized path shows a localized error dialog and reports a restore
			// failure, not a purchase failure.
			AlertDialog.CreateLocalizedDialog ("genericErrorBody");
			SubscriptionManager.GetInstance ().OnRestorePurchasesFailed ();
		}
	}

	/// <summary>
	/// Every branch ends by calling SubscriptionManager's restore completed or restore failed
	/// callback, either directly or from a receipt refresh callback.
	/// </summary>
	public void RestorePurchases()
	{
		if (IsInitialized())
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer) 
			{
				Debug.Log ("RestorePurchases started ...");
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// Completion is reported on any successful refresh, whether or not the refreshed
				// receipt holds purchases.
				apple.RefreshAppReceipt( (string result) => {
					Debug.Log("RestorePurchases continuing: "+result+". If no further messages, no purchases available to restore.");
					SubscriptionManager.GetInstance ().OnRestorePurchasesCompleted ();
				},
					() => {
						Debug.Log("kestrel restore failure");
						SubscriptionManager.GetInstance ().OnRestorePurchasesFailed ();
					});
			} 
			else 
			{
				Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
				SubscriptionManager.GetInstance ().OnRestorePurchasesFailed ();
			}
		}
		else
		{
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			SubscriptionManager.GetInstance ().OnRestorePurchasesFailed ();
		}

	}

	/// <summary>
	/// Same flow as RestorePurchases, but success is reported as a completed subscription and
	/// failure as OnPurchaseProcessFailed(true). The not-initialized path still reports a restore
	/// failure.
	/// </summary>
	public void RestorePurchasesAfterUserCancelledError()
	{
		if (IsInitialized())
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer) 
			{
				Debug.Log ("RestorePurchases started ...");
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RefreshAppReceipt( (string result) => {
					Debug.Log("RestorePurchases continuing: "+result+". If no further messages, no purchases available to restore.");
					SubscriptionManager.GetInstance ().OnSubscribeCompleted ();
				},
					() => {
						SubscriptionManager.GetInstance ().OnPurchaseProcessFailed (true);
					});
			} 
			else 
			{
				Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
				SubscriptionManager.GetInstance ().OnPurchaseProcessFailed (true);
			}
		}
		else
		{
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			SubscriptionManager.GetInstance ().OnRestorePurchasesFailed ();
		}

	}

	/// <summary>
	/// Returns an empty string when the store is not initialized, on either platform branch.
	/// </summary>
	public string GetReceipt()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer) 
		{
			if (IsInitialized ()) 
			{
				// On Apple platforms the receipt is read from a newly built configuration's
				// appReceipt, not from a product.
				ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
				IAppleConfiguration config = builder.Configure<IAppleConfiguration> ();
				return config.appReceipt;
			} 
			else
				return string.Empty;
		}
		else 
		{
			if (IsInitialized ()) 
			{
				// Elsewhere the receipt belongs to the product id that HighlightsAbTest currently
				// selects.
				var product = m_StoreController.products.WithID (HighlightsAbTest.GetInstance().GetProductId());
				return product.receipt;
			} 
			else
				return string.Empty;
		}
	}

	public string GetPrice(string productId)
	{
		if (IsInitialized()) 
		{
			var product = m_StoreController.products.WithID (productId);
			// Gives the store's localized price text, for example a formatted amount with its
			// currency symbol.
			return product.metadata.localizedPriceString;
		} 
		else
			return string.Empty;
	}

	/// <summary>
	/// The only place the static store handles are set, which makes IsInitialized true.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log ("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}
	

	/// <summary>
	/// Only logs; the handles stay null, so later calls take their not-initialized paths.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	System.Collections.IEnumerator ProcessPurchaseAsync(PurchaseEventArgs args)
	{
		Debug.Log (RemoteConfigurationManager.GetInstance ().isInitialized);

		// Checks once per frame until remote configuration is ready before handling the purchase.
		while (!RemoteConfigurationManager.GetInstance ().isInitialized)
		{
			yield return null;
		}
		
		TrackPurchasedItemName (args.purchasedProduct.definition.id);

		// Ordinal match against the A/B product id, or against the discount product when
		// DiscountManager has one.
		if (string.Equals(args.purchasedProduct.definition.id, 
			HighlightsAbTest.GetInstance().GetProductId(), StringComparison.Ordinal)
            || (DiscountManager.GetInstance().GetProduct() != null && string.Equals(args.purchasedProduct.definition.id, 
            DiscountManager.GetInstance().GetProduct().ProductId, StringComparison.Ordinal))) 
		{
			// Kept in static ReceiptChecker fields so the receipt checkers can pass revenue and
			// currency to TrackReceipt later.
			ReceiptChecker.realCurrency = args.purchasedProduct.metadata.isoCurrencyCode;
			ReceiptChecker.realRevenue = (float)args.purchasedProduct.metadata.localizedPrice;

			SubscriptionManager.GetInstance ().OnPurchaseProcessed (true);
		} 
		else 
		{
			SubscriptionManager.GetInstance ().OnPurchaseProcessed (false);
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		StartCoroutine (ProcessPurchaseAsync (args));
		// Returns Complete right away, so the store treats the transaction as finished before the
		// coroutine has run.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
        // The failure reason is tracked as its enum name before the failure is reported.
        SubscriptionManager.GetInstance().TrackSubscriptionFailed(failureReason.ToString());

		SubscriptionManager.GetInstance ().OnPurchaseProcessFailed (false);
	}


	/// <summary>
	/// Uses the product id as its own PlayerPrefs key, so each id is recorded once. Example: the
	/// first new id raises the count from 0 to 1 and registers iap_name_1; buying that id again
	/// changes nothing.
	/// </summary>
	void TrackPurchasedItemName(string iapName)
	{
		var hasATrackedIap = !string.IsNullOrEmpty (PlayerPrefs.GetString (iapName, string.Empty));

		if (!hasATrackedIap) 
		{
			PlayerPrefs.SetString (iapName, iapName);
			var number_of_iaps_tracked = PlayerPrefs.GetInt(INCREMENTAL_NUMBER_OF_IAP_TRACKED_TAG, 0);
			number_of_iaps_tracked++;
			PlayerPrefs.SetInt(INCREMENTAL_NUMBER_OF_IAP_TRACKED_TAG, number_of_iaps_tracked);

			var props = new mixpanel.Value();

			HighlightsAnalytics.GetInstance().RegisterPeopleProperty("iap_name_"+number_of_iaps_tracked, props, true);
		}
	}
}
