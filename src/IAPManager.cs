/*
 * Wraps the native billing plugin. On start it requests the store's product list and caches it,
 * then turns finished transactions into game rewards. Billing callbacks arrive through the two
 * handlers subscribed in OnEnable. DidReceiveTransactionInfoEvent routes each transaction by
 * verification state, transaction state and product identifier to the orb or treasure-map
 * handlers, which update User, save it and log analytics. BuyProduct records fromMainStore before
 * starting a purchase, and HandlePurchaseOrbs reads that value later to choose the analytics log.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class IAPManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so it is only usable after this object has awoken, and a later IAPManager
	/// instance would replace it.
	/// </summary>
	public static IAPManager Instance;

	/// <summary>
	/// Holds whatever the last products callback delivered, so a request that returns null clears
	/// it again. GetProducts and BuyProduct treat null as a reason to ask the store again.
	/// </summary>
	private BillingProduct[] products;
	/// <summary>
	/// Holds the flag from the most recent BuyProduct call, read when the purchase callback arrives
	/// later.
	/// </summary>
	private bool fromMainStore;

	//Event dispatcher
	public Action OnProductsFound;
	public Action OnPurchasesRestored;
	public Action OnTreasureMapPurchased;

	private void Awake() {

		Instance = this;
	}

	private void Start() {

		GetProducts();
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a disabled manager gets no billing callbacks and
	/// re-enabling does not add the handlers twice.
	/// </summary>
	private void OnEnable() {
		
		//Billing event registration
		Billing.DidFinishProductsRequestEvent += DidFinishProductsRequestEvent;
		Billing.DidReceiveTransactionInfoEvent += DidReceiveTransactionInfoEvent;
    }

	private void OnDisable() {

		//Billing event registration
		Billing.DidFinishProductsRequestEvent -= DidFinishProductsRequestEvent;
		Billing.DidReceiveTransactionInfoEvent -= DidReceiveTransactionInfoEvent;
	}

	//-------------------------------------------------
	// Billing API: Delegate methods
	//-------------------------------------------------
	
	/// <summary>
	/// This method is called when receiving list of products from store.
	/// </summary>
	/// <param name="products">Products.</param>
	/// <param name="error">Error.</param>
	private void DidFinishProductsRequestEvent (BillingProduct[] _regProductsList, string _error)
	{
		products = _regProductsList;

		//Try notifing product is found
		if (products != null) {
			if (OnProductsFound != null) OnProductsFound();
		}
	}

	/// <summary>
	/// This method is called when new transactions are received.
	/// </summary>
	/// <param name="transactions">Transactions.</param>
	/// <param name="error">Error.</param>
	private void DidReceiveTransactionInfoEvent (BillingTransaction[] _finishedTransactions, string _error)
	{
		//Valid transactions
		if (_finishedTransactions != null) {
		
			foreach (BillingTransaction _eachTransaction in _finishedTransactions) {

				//Log transaction
				Debug.Log("Product Identifier = " + _eachTransaction.ProductIdentifier);
				Debug.Log("Transaction State = " + _eachTransaction.TransactionState);
				Debug.Log("Verification State = " + _eachTransaction.VerificationState);
				Debug.Log("Transaction Date[UTC] = " + _eachTransaction.TransactionDateUTC);
				Debug.Log("Transaction Date[Local] = " + _eachTransaction.TransactionDateLocal);
				Debug.Log("Transaction Identifier = " + _eachTransaction.TransactionIdentifier);
				Debug.Log("Transaction Receipt = " + _eachTransaction.TransactionReceipt);
				Debug.Log("Error = " + _eachTransaction.Error);
				
				//Receipt verification rejected
				if (_eachTransaction.VerificationState == eBillingTransactionVerificationState.FAILED) {

					ShowAlertDialogWithSingleButton(_eachTransaction.Error);
				}
				//Restored state
				else if (_eachTransaction.TransactionState == eBillingTransactionState.RESTORED) {

					// A restored treasure map is granted with a null transaction, so no analytics
					// entry is logged. OnPurchasesRestored fires once for each restored
					// transaction, whatever its product.
					if (_eachTransaction.ProductIdentifier == ApplicationGlobals.IAP_ID_TREASURE_MAP) {
						HandPurchaseTreasureMap(null, null);
					}
					
					if (OnPurchasesRestored != null) OnPurchasesRestored();
				
				}
				//Success state
				else if (_eachTransaction.TransactionState == eBillingTransactionState.PURCHASED) {

					// Orb amounts come from ApplicationGlobals. The logged price comes from the
					// cached product list and is 0 when the product is not found there.
					if (_eachTransaction.ProductIdentifier == ApplicationGlobals.IAP_ID_ORB_SMALL) {
						HandlePurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_SMALL, _eachTransaction, GetProductPrice(_eachTransaction));
					} 
					else if (_eachTransaction.ProductIdentifier == ApplicationGlobals.IAP_ID_ORB_MED) {
						HandlePurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_MED, _eachTransaction, GetProductPrice(_eachTransaction));
					}
					else if (_eachTransaction.ProductIdentifier == ApplicationGlobals.IAP_ID_ORB_LARGE) {
						HandlePurchaseOrbs(ApplicationGlobals.ORB_PURCHASE_AMT_LARGE, _eachTransaction, GetProductPrice(_eachTransaction));
					}
					else if (_eachTransaction.ProductIdentifier == ApplicationGlobals.IAP_ID_TREASURE_MAP) {
						HandPurchaseTreasureMap(_eachTransaction, GetLocalizedPrice(_eachTransaction));
					}
				}
				//Failed state
				else if (_eachTransaction.TransactionState == eBillingTransactionState.FAILED) {

					ShowAlertDialogWithSingleButton(_eachTransaction.Error);
				}
			}
		}

		// Runs even when the transaction array is null, so the overlay shown by BuyProduct or
		// RestoreCompletedTransactions is always closed by the callback.
		ApplicationManager.instance.ui.processingPurchaseOverlay.Hide();
	}

	public float GetProductPrice(BillingTransaction transaction) {

		return GetProductPrice(transaction.ProductIdentifier);
	}

	/// <summary>
	/// This is a linear search over the cached products, and it returns 0 when no identifier
	/// matches. It reads products.Length directly, so it expects the product list to have loaded.
	/// </summary>
	public float GetProductPrice(string _productIdentifier) {
		
		for (int i = 0; i < products.Length; i++) {
			if (products[i].ProductIdentifier == _productIdentifier) {
				return products[i].Price;
			}
		}

		return 0;
	}

	public string GetLocalizedPrice(BillingTransaction transaction) {

		return GetLocalizedPrice(transaction.ProductIdentifier);
	}

	/// <summary>
	/// Returns the store's localized string only for a matching product with a price above 0. A
	/// free product, an unknown identifier or an unloaded list all give the localized no-connection
	/// text.
	/// </summary>
	public string GetLocalizedPrice(string _productIdentifier) {
		
		if (products != null) {
			for (int i = 0; i < products.Length; i++) {
				if (products [i].ProductIdentifier == _productIdentifier) {
					if (products [i].Price > 0) {
						return products [i].LocalizedPrice;
					}
				}
			}
		}

		return Lingo.localization.Get("application_store_item_no_connection");
	}

	public void GetProducts() {

		// Skips the store request once a product list is cached.
		if (products == null) {
			NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
		}
	}

	public void RestoreCompletedTransactions() {
		
		ApplicationManager.instance.ui.processingPurchaseOverlay.process = ProcessingPurchaseOverlay.Process.Restore;
		ApplicationManager.instance.ui.processingPurchaseOverlay.Show();

		// Requests the product list again alongside the restore, so the cache is refreshed.
		NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
		NPBinding.Billing.RestoreCompletedTransactions();
	}

	public void BuyProduct(string _productIdentifier, bool fromMainStore) {
		
		this.fromMainStore = fromMainStore;

		if (products != null) {

			// A treasure map the store already reports as purchased is granted locally, with no
			// store call and no overlay.
			if (_productIdentifier == ApplicationGlobals.IAP_ID_TREASURE_MAP && IsProductPurchased(ApplicationGlobals.IAP_ID_TREASURE_MAP)) {
				HandPurchaseTreasureMap(null, null);
			}
			else {
				NPBinding.Billing.BuyProduct(_productIdentifier);
				ApplicationManager.instance.ui.processingPurchaseOverlay.process = ProcessingPurchaseOverlay.Process.Purchase;
				ApplicationManager.instance.ui.processingPurchaseOverlay.Show();
			}

		}
		else {
			// With no products cached, no purchase starts; only a products request is made, and
			// the player has to buy again once it completes.
			GetProducts();
		}
	}

	public bool IsProductPurchased(string _productIdentifier) {

		return NPBinding.Billing.IsProductPurchased(_productIdentifier);
	}

	private void ShowAlertDialogWithSingleButton(string error) {
		// Always shows the same three localized texts, and the button callback does nothing.
		NPBinding.UI.ShowAlertDialogWithSingleButton(Lingo.localization.Get("application_iap_error_title"), Lingo.localization.Get("application_iap_error_description"), Lingo.localization.Get("application_iap_error_button_action"),
			//Button    
			delegate (string _buttonPressed)
				{

				});
	}

	private void HandlePurchaseOrbs(int orbAmount, BillingTransaction transaction, float price) {

		// The order is add orbs, save, then refresh the header, so the header shows the saved
		// total. The price is logged as its float string.
		User.Instance.orbs += orbAmount;
		User.Save();
		ApplicationManager.instance.ui.header.UpdateStats(true);

		if (fromMainStore) {
			ApplicationManager.instance.analyticsManager.LogMainStorePurchase(transaction.ProductIdentifier, price.ToString(), 0, 0, "Consumable");
		}
		else {
			ApplicationManager.instance.analyticsManager.LogOrbStorePurchase(transaction.ProductIdentifier, price.ToString(), 0, 0, "Consumable");
		}
	}

	public void HandPurchaseTreasureMap(BillingTransaction transaction, string price) {

		// Analytics is logged only for a first-time purchase that has a real transaction. Restores
		// and already-owned grants pass null and are not logged.
		if (!User.Instance.hasTreasureMap && transaction != null) {
			ApplicationManager.instance.analyticsManager.LogMainStorePurchase(transaction.ProductIdentifier, price, 0, 0, "Non-Consumable");
		}

		// The event fires before hasTreasureMap is set, so listeners still see false. Repeated
		// calls leave the same state.
		if (OnTreasureMapPurchased != null) OnTreasureMapPurchased();
		User.Instance.hasTreasureMap = true;
		User.Save();
	}
}
