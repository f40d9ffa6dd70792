/*
 * Sells catalog StoreItems either for soft currency or through the Iap component on the same
 * object. Awake subscribes to Iap's success event and initializes Iap with the ids of items that
 * have one. Buy runs CanBuy (inventory room and currency), then either applies a soft-currency
 * item and deducts its cost, or goes through BuyIap. BuyIap shows the processing overlay, waits
 * for the store result, shows a localized message and closes it after _showMessageTime in
 * FinishBuy. Granting IAP goods happens separately in OnTransactionSucceeded, which adds them to
 * the inventory, marks the user as a buyer and saves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Iap))]
public class Store : MonoBehaviour {

	#region Const and Nested Types

	/// <summary>
	/// Negative values are failures; Buy treats any result below Succeeded as a rejection from
	/// CanBuy, so new failure codes must stay below 1.
	/// </summary>
	public enum BuyResult {
		Succeeded					=   1,
		FailedIap					=  -1,
		FailedIapAlreadyOwned		=  -2,
		FailedNotEnoughCurrency		=  -3,
		FailedCantBuyApply			=  -4
	}

	#endregion

	#region Public Variables

	public event System.Action<Iap.Transaction> TransactionSucceeded;

	#endregion

	#region Private Variables

	[SerializeField] private List<StoreItem> _items;
	[SerializeField] private IapProcessing _processingIndicator;
	[SerializeField] private float _showMessageTime;
	private bool _processing;
	private Iap _iap;

	#endregion

	#region Unity Overrides

	private void Awake() {
		_iap = GetComponent<Iap>();
		_iap.TransactionSucceeded += OnTransactionSucceeded;
		// Only items with an IapId are passed; StoreItem.IapId yields null when its serialized id
		// has no value.
		_iap.Init(_items.Where(i => i.IapId != null).Select(i => i.IapId).ToList());
	}

	#endregion

	#region Event Handling

	private void OnTransactionSucceeded(Iap.Transaction transaction) {

		// Maps the purchased id back to its catalog entry; the grant uses transaction.Quantity, so
		// two packs add the pack contents twice.
		var storeItem = _items.Find(i => i.IapId == transaction.Id);
		if(storeItem != null) {
			App.User.Inventory.Add(storeItem.Item, transaction.Quantity);
		}

		storeItem.Apply(transaction.Quantity);
		App.User.Buyer = true;
		App.SaveGame();

		// Starter packs are recognized by asset name prefix, and this flag is written to
		// PlayerPrefs and saved immediately, apart from App.SaveGame.
		if (storeItem.name.StartsWith ("StarterPackage")) {
			PlayerPrefs.SetInt (Notifications.SpecialPackBoughtSaveKey, 1);
			PlayerPrefs.Save ();
		}


		if(TransactionSucceeded != null) {
			TransactionSucceeded(transaction);
		}

		Analytics.PurchaseIapSucceeded(transaction.Id, _iap.GetProductInfo(storeItem.IapId, transaction.Quantity));
	}

	#endregion

	#region Royal Ignorance

	/// <summary>
	/// Single-quantity overload of the purchase flow below.
	/// </summary>
	private void BuyIap(Iap.Id id, System.Action<bool> result) {
		BuyIap(id, result, 1);
	}

	#endregion

	#region Item Management

	public IEnumerable<T> GetItems<T>() where T : StoreItem {
		return _items.OfType<T>();
	}

	#endregion

	#region Purchasing

	private void BuyIap(Iap.Id id, System.Action<bool> result, int quantity) {

		_processingIndicator.ShowProcessing();
		_processing = true;

		Analytics.PurchaseIapStart(id);

		// The callback can arrive later; whatever message it shows stays up until FinishBuy closes
		// it after the delay.
		_iap.Buy(id, (Iap.BuyResult r) => {
			
			if(r == Iap.BuyResult.Succeeded) {
				_processingIndicator.ShowIapMessage(Localization.Get("PurchaseSuccess"));
				App.User.Buyer = true;
			} else if(r == Iap.BuyResult.Cancelled) {
				_processingIndicator.ShowIapMessage(Localization.Get("PurchaseCanceled"));
			} else if(r == Iap.BuyResult.Disabled) {
				_processingIndicator.ShowIapMessage(Localization.Get("PurchasesDisabled"));
			} else {
				_processingIndicator.ShowIapMessage(Localization.Get("PurchaseFailed"));
			}

			StartCoroutine(FinishBuy(id, r, result));
		}, quantity);
	}

	/// <summary>
	/// Holds the message for _showMessageTime before closing it; the caller's callback fires only
	/// after the overlay is closed and _processing is cleared, so Processing already reads false
	/// inside it.
	/// </summary>
	private IEnumerator FinishBuy(Iap.Id id, Iap.BuyResult r, System.Action<bool> result) {

		yield return StartCoroutine(Utils.WaitForSecondsNoTimeScale(_showMessageTime));

		_processingIndicator.CloseMessage();
		_processing = false;
		result(r == Iap.BuyResult.Succeeded);
		if(r != Iap.BuyResult.Succeeded) {
			Analytics.PurchaseIapFailed(id, r);
		}
	}

	public void RestorePurchases() {

		_processingIndicator.ShowProcessing();
		_processing = true;
		
		// num is the count of restored products: 0 shows NothingToRestore, 1 shows OneRestored,
		// and e.g. 3 formats ProductsRestored with 3; any nonzero count marks the user as a buyer.
		_iap.RestorePurchases((bool r, int num) => {

			if(r) {
				if(num == 0) {
					_processingIndicator.ShowIapMessage(Localization.Get("NothingToRestore"));
				} else if(num == 1) {
					_processingIndicator.ShowIapMessage(Localization.Get("OneRestored"));
					App.User.Buyer = true;
				} else {
					_processingIndicator.ShowIapMessage(string.Format(Localization.Get("ProductsRestored"), num));
					App.User.Buyer = true;
				}
			} else {
				_processingIndicator.ShowIapMessage(Localization.Get("RestoreFailed"));
			}
			
			StartCoroutine(FinishRestore());
		});
	}

	public Iap.ProductInfo ProductInfo(StoreItem storeItem, int quantity) {
		return _iap.GetProductInfo(storeItem.IapId, quantity);
	}

	private IEnumerator FinishRestore() {

		yield return StartCoroutine(Utils.WaitForSecondsNoTimeScale(_showMessageTime));

		_processingIndicator.CloseMessage();
		_processing = false;
	}

	#endregion

	#region Buying

	public BuyResult CanBuy(ItemData item) {
		return CanBuy(item, 1);
	}

	/// <summary>
	/// Throws ArgumentException when no catalog entry wraps the item, instead of returning a
	/// failure code.
	/// </summary>
	public BuyResult CanBuy(ItemData item, int quantity) {
		
		var storeItem = _items.Find(i => i.Item == item);
		if(storeItem == null) {
			throw new System.ArgumentException("Item not registered");
		}

		return CanBuy(storeItem, quantity);
	}

	public BuyResult CanBuy(StoreItem storeItem) {
		return CanBuy(storeItem, 1);
	}

	public BuyResult CanBuy(StoreItem storeItem, int quantity) {

		// Only inventory items and packs are capacity-checked; other ItemData kinds go straight to
		// the currency check.
		if(storeItem.Item is InventoryItemData || storeItem.Item is ItemPackData) {
			if(!App.User.Inventory.CanAdd(storeItem.Item, quantity)) {
				return BuyResult.FailedCantBuyApply;
			}
		}

		// Example: cost 50 and quantity 3 needs at least 150 soft currency; an item with zero soft
		// cost always passes this check.
		int cost = storeItem.SoftCurrencyCost * quantity;

		if(App.User.SoftCurrency < cost) {
			return BuyResult.FailedNotEnoughCurrency;
		}

		return BuyResult.Succeeded;
	}

	public void Buy(ItemData item, System.Action<BuyResult> result) {
		Buy(item, result, 1);
	}

	public void Buy(ItemData item, System.Action<BuyResult> result, int quantity) {

		var storeItem = _items.Find(i => i.Item == item);
		if(storeItem == null) {
			throw new System.ArgumentException("Item not registered");
		}

		Buy(storeItem, result, quantity);
	}

	public void Buy(StoreItem storeItem, System.Action<BuyResult> result) {
		Buy(storeItem, result, 1);
	}

	public void Buy(StoreItem storeItem, System.Action<BuyResult> result, int quantity) {

		// AMenu's IAP dialog is shown up front for items that have both an IAP id and a nonzero
		// soft-currency cost.
		if (storeItem.IapId != null && storeItem.SoftCurrencyCost!=0) {
			AMenu.mInstance.showIAPDialog ("此飞机只能通过付费解锁，20元解锁所有飞机。");
		}

		BuyResult check = CanBuy(storeItem, quantity);
		if(check < BuyResult.Succeeded) {
			result(check);
			return;
		}

		if(storeItem.IapId != null) {

			// The store purchase only starts when AMenu.hide_something_ctr is set; the dialog
			// below is shown in either case.
			if (AMenu.hide_something_ctr) {
				BuyIap (storeItem.IapId, (bool r) => {
					if (r) {
						result.Invoke (BuyResult.Succeeded);
					} else {
						result.Invoke (BuyResult.FailedIap);
					}
				}, quantity);
			}
			AMenu.mInstance.showIAPDialog ("此飞机只能通过付费解锁，20元解锁所有飞机。");

		} else {

			// Soft-currency path: Apply runs first, and currency is deducted and the game saved
			// only when it returns true.
			if(storeItem.Apply(quantity)) {

				App.User.SoftCurrency -= storeItem.SoftCurrencyCost * quantity;
				App.SaveGame();
				result(BuyResult.Succeeded);
			} else {
				
				// On a failed Apply the caller receives FailedCantBuyApply only when the flag is
				// set; the dialog is shown regardless.
				if (AMenu.hide_something_ctr) {
					result(BuyResult.FailedCantBuyApply);
				}
				AMenu.mInstance.showIAPDialog ("此飞机只能通过付费解锁，20元解锁所有飞机。");
			}
		}
	}

	#endregion

	#region Public Accessors

	/// <summary>
	/// True from when BuyIap or RestorePurchases shows the overlay until its finishing coroutine
	/// closes it.
	/// </summary>
	public bool Processing { get { return _processing; } }

	#endregion
}
