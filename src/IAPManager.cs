/*
 * Runs the game's in-app purchasing as a single component. PreInit claims the singleton, loads the
 * default product catalog and marks non-consumables already saved in PlayerPrefs as owned.
 * PostInit then starts the asynchronous store setup, and Unity answers through OnInitialized or
 * OnInitializeFailed. A purchase goes from InitiatePurchase to the store and back through
 * ProcessPurchase, which checks the receipt where the platform allows and then calls
 * OnPurchaseComplete or OnPurchaseFailed. IsRestoringPurchases is shared state that decides
 * whether consumable currency is granted, and GooglePurchaseData pulls the inner JSON and
 * signature out of a receipt for revenue analytics.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour, IStoreListener
{
	public delegate void OnInitialiseFailedF(InitializationFailureReason reason);
	public delegate void OnInitialisedF();
	public delegate void OnPurchaseCompleteF(Product product);
	public delegate void OnPurchaseFailedF(Product product, PurchaseFailureReason reason);
	public delegate void OnRestorePurchasesCompleteF(bool success);

	public const string kPrefsHasPurchased = "has_purchased";
	public const string kPrefsStoreAccessed = "store_accessed"; // tracks if store tab has been opened before

	public const string kProductCurrencyPack1 = "currencypack_1";
	public const string kProductCurrencyPack2 = "currencypack_2";
	public const string kProductCurrencyPack3 = "currencypack_3";
	public const string kProductCurrencyPack4 = "currencypack_4";
	public const string kProductFPP = "fpp";
	public const string kProductUnlockPyramidRun = "minigame2";
	public const string kProductUnlockSpaceDrift = "minigame3";
	public const string kProductNoAds = "noads";
	public const string kProductCoinDoubler = "doublexp";

	/// <summary>
	/// Set by the first instance whose PreInit runs. Any later instance destroys only its own
	/// component and returns early.
	/// </summary>
	public static IAPManager Instance;

	/// <summary>
	/// Created in PreInit. Ownership queries and ProcessPurchase read it, so PreInit must run
	/// before any store callback arrives.
	/// </summary>
	private NonConsumableProducts nonConsumableProducts = null;
	public OnInitialisedF onInitialised = null;
	public OnInitialiseFailedF onInitialiseFailed = null;
	public OnPurchaseCompleteF onPurchaseComplete = null;
	public OnPurchaseFailedF onPurchaseFailed = null;
	public OnRestorePurchasesCompleteF onRestorePurchasesComplete = null;

	private DebugLogging logging;
	private ProductCatalog catalog;
	/// <summary>
	/// True only after OnInitialized has stored a controller. PostInit clears the controller, so
	/// this reads false again until the new setup succeeds.
	/// </summary>
	public bool ready { get { return controller != null; } }
	public IStoreController controller { get; private set; }
	public IExtensionProvider extensions { get; private set; }
	/// <summary>
	/// PreInit sets this to true and InitiatePurchase clears it. The Apple restore also sets it for
	/// the length of its callback. While it is true, OnPurchaseComplete grants no consumable
	/// currency, so replayed transactions don't pay out coins again.
	/// </summary>
	public bool IsRestoringPurchases = false;


	public void PreInit()
	{
		// A duplicate instance returns before its logger and catalog are set, so it must not be
		// used after this call.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
			return;
		}

		logging = new DebugLogging(DebugLogging.DebugTypes.None);
		catalog = ProductCatalog.LoadDefaultCatalog();

		nonConsumableProducts = new NonConsumableProducts(this);
		// Ownership is loaded here so that the HasPurchased checks can answer from saved data
		// before the store has finished initialising.
		nonConsumableProducts.LoadAllLocal();

		// Always restoring purchases until set to false in InitiatePurchase when player makes a purchase
		// prevents newly saved purchases triggering analytics and restoring consumables
		IsRestoringPurchases=true; 
	}

	/// <summary>
	/// PreInit must run first, because this method uses the logger and the catalog set there.
	/// Initialisation is asynchronous, and the result arrives later in OnInitialized or
	/// OnInitializeFailed.
	/// </summary>
	public void PostInit()
	{
		DontDestroyOnLoad(this);

		logging.Log("Initialising IAP...");

		// Clearing both makes ready report false while a new initialisation is still pending.
		controller = null;
		extensions = null;

		var builder = StandardPurchasingModule.Instance();
		// This setting only changes the fake store used when no real store is available, making it
		// show the standard purchase prompt.
		builder.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

		var configurationBuilder = ConfigurationBuilder.Instance(builder);
		// Registers every product from the loaded catalog with the builder before initialisation
		// starts.
		IAPConfigurationHelper.PopulateConfigurationBuilder(ref configurationBuilder, catalog);

		// Passes this object as the IStoreListener, so Unity calls back OnInitialized,
		// ProcessPurchase and the failure methods on it.
		UnityPurchasing.Initialize(this, configurationBuilder);
	}

	/// <summary>
	/// Called by Unity after store controller initialised
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// The controller is stored before onInitialised fires, so handlers such as button text
		// updates can already look up products.
		this.controller = controller;
		this.extensions = extensions;

		logging.Log("IAP initialised");

		if (onInitialised != null)
		{
			onInitialised.Invoke();
		}
	}

	/// <summary>
	/// Called by Unity if store failed to initialise
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason reason)
	{
		logging.LogWarning("IAP init failed " + reason.ToString());

		if (onInitialiseFailed != null)
		{
			onInitialiseFailed.Invoke(reason);
		}
	}

	public void InitiatePurchase(string productID)
	{
		// With no controller, the failure delegate fires with a null product and a
		// PurchasingUnavailable reason, and no store call is made.
		if (!ready)
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed.Invoke(null, PurchaseFailureReason.PurchasingUnavailable);
			}
			return;
		}

		// Clearing the flag here marks the next completion as a fresh purchase, so consumable
		// packs pay out their coins.
		IsRestoringPurchases=false;
		controller.InitiatePurchase(productID);
	}

	public bool HasProduct(string id)
	{
		return (GetProduct(id) != null);
	}

	public Product GetProduct(string id)
	{
		// Returns null when the id is empty, when the store has not initialised yet, or when
		// WithID finds no product with that id.
		if (controller != null && controller.products != null && !string.IsNullOrEmpty(id))
		{
			return controller.products.WithID(id);
		}

		return null;
	}

	/// <summary>
	/// Called when a purchase is initiated
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// A non-consumable that is already in the owned set is neither granted nor logged again.
		// The transaction is still reported as Complete.
		if (!nonConsumableProducts.Contains(e.purchasedProduct))
		{
			// On platforms where CanValidateReceipts is false, the receipt is accepted without any
			// check.
			if (CanValidateReceipts() && !IsValidReceipt(e.purchasedProduct))
			{
				logging.LogError(string.Format("Invalid receipt for product {0}, purchase not granted", e.purchasedProduct.definition.id));
				OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
				// Returning Complete after a failed check closes the transaction without granting
				// anything, so the store does not deliver it again.
				return PurchaseProcessingResult.Complete;
			}

			OnPurchaseComplete(e.purchasedProduct);
		}
		
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Apple platforms always validate receipts. On Android, validation happens only when the
	/// active store is Google Play, so other Android stores skip the check.
	/// </summary>
	private bool CanValidateReceipts()
	{
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.IPhonePlayer ||
			platform == RuntimePlatform.OSXPlayer ||
			platform == RuntimePlatform.tvOS)
		{
			return true;
		}

		return platform == RuntimePlatform.Android &&
			StandardPurchasingModule.Instance().appStore == AppStore.GooglePlay;
	}

	public void OnPurchaseComplete(Product product)
	{
		logging.Log("Successfully purchased product " + ProductToString(product));

		AudioController.Play("UI_Purchase");

		if (product.definition.type == ProductType.Consumable)
		{
			// Consumables replayed during a restore are ignored. Otherwise each pack adds the
			// token amount held in remote config at the moment of the grant, and an id that
			// matches no case adds nothing.
			if (!IsRestoringPurchases) {
				switch (product.definition.id) 
				{
				case kProductCurrencyPack1:
					Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, Config.GetInt(Config.kIapCurrencyPack1Coins));
					break ;
				case kProductCurrencyPack2:
					Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, Config.GetInt(Config.kIapCurrencyPack2Coins));
					break ;
				case kProductCurrencyPack3:
					Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, Config.GetInt(Config.kIapCurrencyPack3Coins));
					break ;
				case kProductCurrencyPack4:
					Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, Config.GetInt(Config.kIapCurrencyPack4Coins));
					break ;
				}
			}

		}
		else
		{
			// Ownership is saved before the switch runs. The switch only handles items that need
			// an immediate unlock; no ads and the coin doubler need no action here because the
			// HasPurchased checks read the owned set.
			nonConsumableProducts.Add(product);

			switch (product.definition.id)
			{
				case kProductUnlockPyramidRun:
					ManagersMaster.WorldSpaceMaster.MapManager.UnlockMap(MapType.Egypt);
					break;
				case kProductUnlockSpaceDrift:
					ManagersMaster.WorldSpaceMaster.MapManager.UnlockMap(MapType.Space);
					break;
				case kProductFPP:
					ManagersMaster.FPPManager.Purchase();
					break;
			}
		}

		// Record purchase so home fpp status changes
		SaveHandler.SetBool(IAPManager.kPrefsHasPurchased, true);

		// Track analytics
		LogPurchase(product);

		// update fpp multiplier etcetc
		ManagersMaster.UIMaster.UIStore.RefreshButtons();

		// Reports the product id, the store's ISO currency code and the localized price, with the
		// quantity fixed at one.
		Dictionary<string, object> eventParams = new Dictionary<string, object>()
		{
			{ "id", product.definition.id },
			{ "currency", product.metadata.isoCurrencyCode },
			{ "quantity", 1 },
			{ "price", product.metadata.localizedPrice },
		};
		Analytics.LogEvent(Analytics.kEvIAPPurchase, eventParams);

		if (onPurchaseComplete != null)
		{
			onPurchaseComplete.Invoke(product);
		}
	}

	/// <summary>
	/// Called by ProcessPurchase when a receipt is invalid, and by Unity as the store listener's
	/// failure callback.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		logging.LogWarning(string.Format("Failed to purchase product. Reason: {0}. Product: {1}", reason.ToString(), ProductToString(product)));

		AudioController.Play("UI_Fail");

		Analytics.LogEvent(Analytics.kEvIAPPurchaseFailed, new Dictionary<string,object>(){
			{ "product", product.definition.id },
			{ "reason", reason.ToString() },
		});

		if (onPurchaseFailed != null)
		{
			onPurchaseFailed.Invoke(product, reason);
		}
	}

	/// <summary>
	/// Returns false and sends no revenue event when the receipt is not a Google Play receipt or
	/// its payload cannot be parsed.
	/// </summary>
	private bool LogPurchase(Product product)
	{
		// Validate receipt
		IPurchaseReceipt r = ValidateReceipt(product);
		// The cast gives null both for receipts from other stores and when ValidateReceipt found
		// no match.
		GooglePlayReceipt gpr = r as GooglePlayReceipt;
		if (gpr == null) {
			logging.LogError(string.Format("Failed to get google play receipt for product {0}", product.definition.id));
			return false;
		}

		// Must do our own parsing because the unity api doesn't contain the payload or signature
		GooglePurchaseData data = GooglePurchaseData.Parse(product.receipt);
		if (data == null) {
			logging.LogError(string.Format("Failed to parse google purchase data for product {0}", product.definition.id));
			return false;
		}

		Analytics.LogGooglePlayPurchase(product, quantity:1, inAppPurchaseData:data.inAppPurchaseData, inAppDataSignature:data.inAppDataSignature);

		return true;
	}

	/// <summary>
	/// Chooses the restore call by platform and store. Each branch that takes a callback reports
	/// through OnRestorePurchases first and then through the optional onRestore argument. The
	/// Windows call takes no callback, so neither is invoked on that path.
	/// </summary>
	public void RestorePurchases(OnRestorePurchasesCompleteF onRestore = null)
	{
		if (Application.platform == RuntimePlatform.WSAPlayerARM ||
			Application.platform == RuntimePlatform.WSAPlayerX64 ||
			Application.platform == RuntimePlatform.WSAPlayerX86)
		{
			extensions.GetExtension<IMicrosoftExtensions>().RestoreTransactions();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.tvOS)
		{
			// Raised before the restore so purchases replayed through ProcessPurchase don't grant
			// consumables. It is lowered only after both callbacks have run.
			IsRestoringPurchases=true;
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions((success) =>
				{
					OnRestorePurchases(success);
					if (onRestore != null)
					{
						onRestore.Invoke(success);
					}
					IsRestoringPurchases=false;
				});
		}
		else if (Application.platform == RuntimePlatform.Android &&
			StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
		{
			// Fetch the Samsung Cafe extension
			// Restore purchases
			// Result delivered through callback
			extensions.GetExtension<ISamsungAppsExtensions>().RestoreTransactions((success)=>
				{
					OnRestorePurchases(success);
					if (onRestore != null)
					{
						onRestore.Invoke(success);
					}
				});
		}
		else if (Application.platform == RuntimePlatform.Android &&
			StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
		{
			// Fetch the CloudMoolah extension
			// Restore purchases
			// Result delivered through callback
			extensions.GetExtension<IMoolahExtension>().RestoreTransactionID((restoreTransactionIDState)=>
				{
					// Only NotKnown and RestoreFailed count as failure; every other state is
					// treated as success.
					bool success = !(restoreTransactionIDState == RestoreTransactionIDState.NotKnown
					|| restoreTransactionIDState == RestoreTransactionIDState.RestoreFailed);

					OnRestorePurchases(success);

					if (onRestore != null)
					{
						onRestore.Invoke(success);
					}
				});
		}
		else
		{
			logging.LogWarning(Application.platform.ToString() + " is not a supported platform for restoring purchases");
		}
	}

	private void OnRestorePurchases(bool success)
	{
		logging.Log("Restore purchases completed. Success: " + success);
		if (onRestorePurchasesComplete != null)
		{
			onRestorePurchasesComplete.Invoke(success);
		}
	}

	private string ProductToString(Product product)
	{
		return "Not supported without logging enabled";
	}

	public bool IsValidReceipt(string productId, string receiptStr)
	{
		return (ValidateReceipt(productId, receiptStr) != null);
	}

	public bool IsValidReceipt(Product product)
	{
		return IsValidReceipt(product.definition.id, product.receipt);
	}

	/// <summary>
	/// Returns the first validated receipt whose productID equals productId, or null when none
	/// match or validation throws. Every exception is logged and swallowed, so callers only ever
	/// see null. The catch clauses run from the most specific type to the most general.
	/// </summary>
	public IPurchaseReceipt ValidateReceipt(string productId, string receiptStr)
	{
		try
		{
			CrossPlatformValidator validator = null;
			// The validator is built from the Google Play and Apple key data and the application
			// identifier, which a receipt must match to pass.
			validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

			// You should be verifying multiple receipts (might have > 1 transaction)
			var receipts = validator.Validate(receiptStr);
			foreach (var receipt in receipts) {
				if (receipt == null)
					continue;

				// Have to check product ids can get 2 valid receipts (1 for initial, 1 for process)
				// which means we have to validate both receipts
				if (receipt.productID != productId)
					continue;

				return receipt;
			}
		}
		catch (InvalidSignatureException ise) {
			logging.LogError(string.Format("Product {0} has an invalid receipt signature. Error: {1}", productId, ise.Message));
		}
		catch (IAPSecurityException ise) {
			logging.LogError(string.Format("Product {0} has an invalid receipt. Error: {1}", productId, ise.Message));
		}
		catch (Exception e) {
			logging.LogError(string.Format("Product {0} has an invalid receipt. Error: {1}", productId, e.Message));
		}

		return null;
	}

	public IPurchaseReceipt ValidateReceipt(Product product)
	{
		return ValidateReceipt(product.definition.id, product.receipt);
	}

	/// <summary>
	/// Owning FPP also counts as owning no ads and the coin doubler. The pyramid run and space
	/// drift checks do not include it.
	/// </summary>
	public bool HasPurchasedNoAds()
	{
		return nonConsumableProducts.Contains(kProductNoAds) || nonConsumableProducts.Contains(kProductFPP);
	}

	public bool HasPurchasedFPP()
	{
		return nonConsumableProducts.Contains(kProductFPP);
	}

	public bool HasPurchasedCoinDoubler()
	{
		return nonConsumableProducts.Contains(kProductCoinDoubler) || nonConsumableProducts.Contains(kProductFPP);
	}

	public bool HasPurchasedUnlockPyramidRun()
	{
		return nonConsumableProducts.Contains(kProductUnlockPyramidRun);
	}

	public bool HasPurchasedUnlockSpaceDrift()
	{
		return nonConsumableProducts.Contains(kProductUnlockSpaceDrift);
	}

	/// <summary>
	/// An id that matches no case logs an error and returns false.
	/// </summary>
	public bool HasPurchasedNonConsumable(string productId)
	{
		switch(productId)
		{
			case kProductNoAds:
				return HasPurchasedNoAds();
			case kProductFPP:
				return HasPurchasedFPP();
			case kProductCoinDoubler:
				return HasPurchasedCoinDoubler();
			case kProductUnlockPyramidRun:
				return HasPurchasedUnlockPyramidRun();
			case kProductUnlockSpaceDrift:
				return HasPurchasedUnlockSpaceDrift();
		}

		logging.LogError(string.Format("Unhandled non consumable '{0}' for HasPurchased", productId));
		return false;
	}

	/// <summary>
	/// Reapplies the map unlocks for items restored from the store. Ids that match no case do
	/// nothing.
	/// </summary>
	private void OnLoadNonConsumable(string productId)
	{
		switch(productId)
		{
			case kProductUnlockPyramidRun:
				ManagersMaster.WorldSpaceMaster.MapManager.UnlockMap(MapType.Egypt);
				break;
			case kProductUnlockSpaceDrift:
				ManagersMaster.WorldSpaceMaster.MapManager.UnlockMap(MapType.Space);
				break;
		}
	}

	/// <summary>
	/// Keeps an in-memory set of owned product ids and mirrors it to PlayerPrefs under the keys
	/// iap_&lt;id&gt;_owned and iap_&lt;id&gt;_receipt. It reads the parent's private logger and
	/// catalog, so it must be created after those fields are set.
	/// </summary>
	public class NonConsumableProducts
	{
		private readonly IAPManager parent;
		private HashSet<string> owned;

		public NonConsumableProducts(IAPManager parent)
		{
			this.parent = parent;
			owned = new HashSet<string>();
		}

		/// <summary>
		/// Adds only non-consumables that have a receipt passing IsValidReceipt, and runs the
		/// unlock for each one it adds. Ids already in the set are skipped, so repeated calls don't
		/// unlock an item twice.
		/// </summary>
		public void LoadAll(IStoreController controller)
		{
			foreach (var product in controller.products.all)
			{
				string id = product.definition.id;

				// Already processed
				if (owned.Contains(id))
					continue;
				
				if (product.definition.type != ProductType.NonConsumable)
					continue;
				
				if (!product.hasReceipt)
					continue;

				// Validate receipt
				if (!parent.IsValidReceipt(product))
				{
					parent.logging.LogError(string.Format("Invalid receipt for product {0}, was the receipt modified?", id));
					continue;
				}

				parent.logging.Log(string.Format("Restored product {0}", id));
				owned.Add(id);

				parent.OnLoadNonConsumable(id);
			}
		}

		/// <summary>
		/// Marks a catalog non-consumable as owned when its saved _owned int is nonzero. GetInt
		/// returns 0 for a missing key, so items never saved stay unowned. This method runs no
		/// unlocks.
		/// </summary>
		public void LoadAllLocal()
		{
			foreach (var productTemplate in parent.catalog.allProducts)
			{
				string id = productTemplate.id;

				// Already processed
				if (owned.Contains(id))
					continue;
				
				if (productTemplate.type != ProductType.NonConsumable)
					continue;

				// Load local
				string prefix = string.Format("iap_{0}", id);
				if (PlayerPrefs.GetInt(prefix + "_owned") == 0)
					continue;

				string receipt = PlayerPrefs.GetString(prefix + "_receipt"); 

				parent.logging.Log(string.Format("Restored local product {0}", id));
				owned.Add(id);
			}
		}

		/// <summary>
		/// Saves to PlayerPrefs before adding to the set. Adding the same product twice rewrites
		/// the same keys and leaves the set unchanged.
		/// </summary>
		public void Add(Product product)
		{
			SaveLocal(product);

			owned.Add(product.definition.id);
			parent.logging.Log(string.Format("Saved non consumable {0}", product.definition.id));
		}

		private void SaveLocal(Product product)
		{
			string prefix = string.Format("iap_{0}", product.definition.id);
			PlayerPrefs.SetInt(prefix + "_owned", 1);
			PlayerPrefs.SetString(prefix + "_receipt", product.receipt);
			// Writes the preferences to disk now instead of waiting for the application to quit.
			PlayerPrefs.Save();
		}

		public bool Contains(Product product)
		{
			return owned.Contains(product.definition.id);
		}

		public bool Contains(string productId)
		{
			return owned.Contains(productId);
		}
	}
}

/// <summary>
/// Unpacks a receipt string whose Payload field is itself a JSON string holding the json and
/// signature fields.
/// </summary>
class GooglePurchaseData
{
	public string inAppPurchaseData = null;
	public string inAppDataSignature = null;

	public GooglePurchaseData() {}

	/// <summary>
	/// An exception from either parse is caught and gives null. Fields that are missing from
	/// otherwise valid JSON come back as null strings instead of failing.
	/// </summary>
	public static GooglePurchaseData Parse(string receipt)
	{
		GooglePurchaseData data = null;

		try
		{
			GooglePurchaseReceipt googleReceipt = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);

			GooglePurchasePayload googlePayload = JsonUtility.FromJson<GooglePurchasePayload>(googleReceipt.Payload);

			data = new GooglePurchaseData();
			data.inAppPurchaseData = googlePayload.json;
			data.inAppDataSignature = googlePayload.signature;
		}
		catch
		{
			data = null;
		}

		return data;
	}

	/// <summary>
	/// JsonUtility matches fields by name, so these names must equal the JSON keys exactly,
	/// including their case.
	/// </summary>
	[Serializable]
	private struct GooglePurchaseReceipt
	{
		public string Payload;
	}

	[Serializable]
	private struct GooglePurchasePayload
	{
		public string json;
		public string signature;
	}
}
