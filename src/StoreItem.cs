/*
 * Catalog entry asset pairing an ItemData with a soft-currency cost and an optional IAP id; Apply
 * is an overridable hook Store calls after a purchase.
 */
using UnityEngine;

public class StoreItem : ScriptableObject {

	#region Private Variables

	[SerializeField] private Iap.Id _iapId;
	[SerializeField] private int _softCurrencyCost;
	[SerializeField] private ItemData _item;

	#endregion

	#region Public Accessors

	public virtual int SoftCurrencyCost { get { return _softCurrencyCost; } }
	public Iap.Id IapId { get { return _iapId.HasValue ? _iapId : null; } }
	public ItemData Item { get { return _item; } }
	
	public virtual bool Apply(int quantity) {
		return true;
	}

	#endregion
}
