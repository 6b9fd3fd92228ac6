// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing; not rebuilt), with only the
// members Purchaser calls. It lists the products it is given with a price and answers each purchase
// on the next frame: unpaid (failed), unless a test's own call set StandInStore.pays. A restore
// gives back only what was paid here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider {
		T GetExtension<T>();
	}

	public interface IAppleExtensions {
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition {
		public string id;
	}

	public class ProductMetadata {
		public string localizedPriceString;
	}

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
	}

	public class ProductCollection {
		internal List<Product> all = new List<Product>();

		public Product WithID(string id) {
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder {
		internal ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			// Every product gets the fixed price string "$0.99" here, whereas the real store
			// reports each product's own localized price.
			products.all.Add(new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPriceString = "$0.99" } });
			return this;
		}
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			StandInStore store = new StandInStore { listener = listener, products = builder.products };
			// This stub calls OnInitialized at once, inside Initialize, and never calls
			// OnInitializeFailed; Unity IAP initializes asynchronously and may report failure.
			listener.OnInitialized(store, store);
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
		/// <summary>Only a test sets this: the store then takes the payment.</summary>
		public static bool pays;
		private static List<string> paid = new List<string>();
		internal IStoreListener listener;

		public ProductCollection products { get; internal set; }

		public T GetExtension<T>() {
			return (T)(object)this;
		}

		public void InitiatePurchase(string productId) {
			Debug.Log("[store] purchase " + productId);
			new GameObject("store purchase").AddComponent<StorePurchase>().Set(this, products.WithID(productId));
		}

		internal void Answer(Product product) {
			if (pays) {
				paid.Add(product.definition.id);
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			} else {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
			}
		}

		public void RestoreTransactions(Action<bool> callback) {
			foreach (string id in paid) {
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = products.WithID(id) });
			}
			callback(true);
		}
	}

	internal class StorePurchase : MonoBehaviour {
		private StandInStore store;
		private Product product;

		public void Set(StandInStore store, Product product) {
			this.store = store;
			this.product = product;
			DontDestroyOnLoad(this);
		}

		void Start() {
			store.Answer(product);
			Destroy(gameObject);
		}
	}
}
