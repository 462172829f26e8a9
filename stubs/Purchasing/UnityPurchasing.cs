// Stand-in for Unity IAP's UnityPurchasing and its store (no billing here): a store that answers unpaid on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>Calls listener.OnInitialized on the next frame with the configured products, priced from a small table.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new List<Product>();
			foreach (var definition in builder.products)
			{
				var price = Price(definition.id);
				products.Add(new Product(definition, new ProductMetadata("$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), "USD", price)));
			}
			var store = new Store(listener, new ProductCollection(products));
			Store.Later(() => listener.OnInitialized(store, store));
		}

		static decimal Price(string id)
		{
			id = id.ToLowerInvariant();
			if (id.Contains("year") || id.Contains("annual")) return 39.99m;
			if (id.Contains("week")) return 1.99m;
			return 4.99m;
		}

		/// <summary>Test hook, for tests only: nothing in the game or the host calls it.</summary>
		public static class TestStore
		{
			internal static string pendingReceipt;
			internal static string appReceipt = string.Empty;

			/// <summary>The next purchase succeeds with this receipt (product.receipt and the app receipt become it).
			/// SetPaid(null) makes the store unpaid again and empties the app receipt.</summary>
			public static void SetPaid(string receipt)
			{
				pendingReceipt = receipt;
				if (receipt == null) appReceipt = string.Empty;
			}
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				Later(() =>
				{
					var receipt = TestStore.pendingReceipt;
					TestStore.pendingReceipt = null;
					if (receipt == null)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					product.receipt = receipt;
					TestStore.appReceipt = receipt;
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}

			public T GetExtension<T>() { return (T)(object)this; }

			/// <summary>Restore finds nothing (error callback) unless a test-paid purchase gave an app receipt.</summary>
			public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback)
			{
				Later(() =>
				{
					if (string.IsNullOrEmpty(TestStore.appReceipt)) errorCallback();
					else successCallback(TestStore.appReceipt);
				});
			}

			static StoreRunner runner;

			/// <summary>Runs the action on the next frame, on a kept-alive object of its own.</summary>
			public static void Later(Action action)
			{
				if (runner == null)
				{
					var go = new GameObject("UnityPurchasing");
					Object.DontDestroyOnLoad(go);
					runner = go.AddComponent<StoreRunner>();
				}
				runner.StartCoroutine(NextFrame(action));
			}

			static IEnumerator NextFrame(Action action)
			{
				yield return null;
				action();
			}
		}
	}

	/// <summary>The store stand-in's coroutine host.</summary>
	internal class StoreRunner : MonoBehaviour { }
}
