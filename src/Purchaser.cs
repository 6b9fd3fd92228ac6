using UnityEngine;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Sells the characters and the removal of ads through the store. It lives on the GlobalManager
/// prefab; CharacterManager listens to WormBoughtEvent while a character purchase runs.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

	public static string kProductIDWorm = "worm";
	public static string kProductIDNoAds = "no_ads";

	/// <summary>The character's index, or -1 when the purchase failed.</summary>
	public delegate void WormBoughtHandler(int charIndex);
	public event WormBoughtHandler WormBoughtEvent;

	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	void Start() {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i = 0; i < GlobalManager.totalChars; i++) {
			builder.AddProduct(kProductIDWorm + i, ProductType.NonConsumable);
		}
		builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// The store's price, or null while the store is not ready or does not sell the product.
	/// </summary>
	public string GetProductCost(string productId) {
		if (storeController == null) {
			return null;
		}
		Product product = storeController.products.WithID(productId);
		return product == null ? null : product.metadata.localizedPriceString;
	}

	public void BuyWorm(int charIndex) {
		Buy(kProductIDWorm + charIndex);
	}

	public void BuyNoAds() {
		Buy(kProductIDNoAds);
	}

	private void Buy(string productId) {
		if (storeController == null) {
			OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
			return;
		}
		storeController.InitiatePurchase(productId);
	}

	/// <summary>
	/// What the store gives back goes through ProcessPurchase, as a purchase does.
	/// </summary>
	public void RestorePurchases() {
		if (storeExtensions != null) {
			storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore purchases: " + result));
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("Store initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		string id = args.purchasedProduct.definition.id;
		if (id == kProductIDNoAds) {
			ObscuredPrefs.SetBool("no_ads", true);
		} else {
			int charIndex = int.Parse(id.Substring(kProductIDWorm.Length));
			GlobalManager.makeCharacterAvailable(charIndex);
			if (WormBoughtEvent != null) {
				WormBoughtEvent(charIndex);
			}
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Debug.Log("Purchase failed: " + reason);
		if (product == null || product.definition.id != kProductIDNoAds) {
			if (WormBoughtEvent != null) {
				WormBoughtEvent(-1);
			}
		}
	}
}
