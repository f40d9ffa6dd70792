/*
 * Tracks the player's amount of each configured item, built from an InventoryData that fixes which
 * items exist, their order and starting amounts. Each ItemType clamps its amount to 0..MaxQuantity
 * and raises AmountChanged, which Inventory forwards as ItemAmountChanged and uses to add
 * notifiable items to the notify set when they go from zero to positive. Packs are expanded into
 * their contained items for both Add and CanAdd. The IList view is read-only and ordered by the
 * data list, and Save/Load persist amounts and the notify set keyed by each item's UniqueId.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;

namespace User {

	/// <summary>
	/// Lookups by InventoryItemData index _items directly, so items absent from InventoryData.Items
	/// throw KeyNotFoundException.
	/// </summary>
	public class Inventory : IEnumerable<Inventory.ItemType>, ISaveable, IList<Inventory.ItemType> {

		#region Private Variables

		/// <summary>
		/// One ItemType per configured item, created in the constructor; no shown code adds or
		/// removes entries afterwards.
		/// </summary>
		private Dictionary<InventoryItemData, ItemType> _items;
		/// <summary>
		/// Items that became available and were not yet cleared; filled by the AmountChanged
		/// handler and Load, emptied by ClearNotify.
		/// </summary>
		private HashSet<InventoryItemData> _notify;
		private InventoryData _data;

		#endregion

		#region Public Delegates

		public event System.Action<ItemType, int> ItemAmountChanged;
		public event System.Action NotifyChanged;

		#endregion
		
		#region Constructor

		public Inventory(InventoryData data) {
			_data = data;
			_items = new Dictionary<InventoryItemData, ItemType>();
			_notify = new HashSet<InventoryItemData>();
			
			foreach(var item in _data.Items) {
				var i = new ItemType(item);
				// The starting amount is set before the handler below is attached, so it raises no
				// events and never enters the notify set.
				var initialItem = _data.InitialItems.Find(ici => ici.Item == i.Data);
				if(initialItem != null) {
					i.Amount = initialItem.Amount;
				}
				_items.Add(item, i);
				
				// A notifiable item enters _notify only on the zero-to-positive transition, e.g. 0
				// to 2 but not 2 to 5; ItemAmountChanged receives the previous amount.
				i.AmountChanged += (int oldAmount) => {
					if(i.Data.Notify && oldAmount == 0 && i.Amount > 0) {
						_notify.Add(i.Data);
						if(NotifyChanged != null) {
							NotifyChanged();
						}
					}

					if(ItemAmountChanged != null) {
						ItemAmountChanged(i, oldAmount);
					}
				};
			}
		}

		#endregion

		#region IEnumerable implementation

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		#region Accessors

		public ItemType this[InventoryItemData data] {
			get {
				return _items[data];
			}
		}

		/// <summary>
		/// Order follows InventoryData.Items, filtered to type T.
		/// </summary>
		public IEnumerable<ItemType> GetItems<T>() where T : InventoryItemData {
			return _data.GetItems<T>().Select((T id) => _items[id]);
		}

		public IEnumerable<T> GetItemsData<T>() where T : InventoryItemData {
			return _data.GetItems<T>();
		}

		/// <summary>
		/// Sums amounts across every item of type T; e.g. two matching items at 3 and 4 give 7.
		/// </summary>
		public int GetItemsAmount<T>() where T : InventoryItemData {
			int amount = 0;
			foreach(var i in GetItems<T>()) {
				amount += i.Amount;
			}
			return amount;
		}

		#endregion

		#region IList<ItemType> Implementation

		/// <summary>
		/// Returns -1 when the item's data is not in the configured list.
		/// </summary>
		public int IndexOf(ItemType item) {
			return _data.Items.IndexOf(item.Data);
		}

		public void Insert(int index, ItemType item) {
			throw new System.NotSupportedException();
		}

		public void RemoveAt(int index) {
			throw new System.NotSupportedException();
		}

		public void Add(ItemType item) {
			throw new System.NotSupportedException();
		}

		public void Clear() {
			throw new System.NotSupportedException();
		}

		public bool Contains(ItemType item) {
			return _items.ContainsValue(item);
		}

		public void CopyTo(ItemType[] array, int arrayIndex) {
			throw new System.NotSupportedException();
		}

		public bool Remove(ItemType item) {
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Count and the int indexer both use the configured list, so positions agree with IndexOf.
		/// </summary>
		public int Count { get { return _data.Items.Count; } }

		public bool IsReadOnly { get { return true; } }

		public ItemType this[int index] {
			get {
				return _items[_data.Items[index]];
			}
			set {
				throw new System.NotSupportedException();
			}
		}

		#endregion

		#region IEnumerable<ItemType> Implementation

		public IEnumerator<ItemType> GetEnumerator() {
			return _data.Items.Select((InventoryItemData id) => _items[id]).GetEnumerator();
		}

		#endregion

		#region External Management

		public bool ContainsAny<T>() where T : InventoryItemData {
			// True when at least one item of type T has a positive amount; false when no items of
			// that type are configured.
			return _data.GetItems<T>().Any(data => Contains(data));
		}

		public bool Contains(InventoryItemData data) {
			return _items[data].Amount > 0;
		}

		/// <summary>
		/// No capacity check here: the ItemType setter clamps, so adding past MaxQuantity drops the
		/// excess and results never go below 0.
		/// </summary>
		public void Add(InventoryItemData data, int amount) {
			_items[data].Amount += amount;
		}

		public void Add(InventoryItemData data) {
			Add(data, 1);
		}

		public void Add(ItemData data) {
			Add(data, 1);
		}

		/// <summary>
		/// Plain items are added directly, packs add each contained item's amount once per
		/// requested pack, and any other ItemData is ignored.
		/// </summary>
		public void Add(ItemData data, int amount) {

			var item = data as InventoryItemData;
			if(item != null) {
				Add(item, amount);
				return;
			}

			var pack = data as ItemPackData;
			if(pack == null) {
				return;
			}

			// Example: amount 2 for a pack holding 3 of an item adds 3 twice, giving 6.
			while(amount-->0) {
				foreach(var i in pack.Items) {
					Add(i.Item, i.Amount);
				}
			}
		}

		public bool CanAdd(InventoryItemData data, int amount) {
			return _items[data].CanAdd(amount);
		}

		public bool CanAdd(InventoryItemData data, int amount, out int exceeded) {
			return _items[data].CanAdd(amount, out exceeded);
		}

		public bool CanAdd(ItemData data) {
			return CanAdd(data, 1);
		}

		public bool CanAdd(ItemData data, out int exceeded) {
			return CanAdd(data, 1, out exceeded);
		}

		public bool CanAdd(ItemData data, int amount) {
			int exceeded;
			return CanAdd(data, amount, out exceeded);
		}

		/// <summary>
		/// Unlike Add, unknown ItemData kinds report false with exceeded set to 0.
		/// </summary>
		public bool CanAdd(ItemData data, int amount, out int exceeded) {
			var item = data as InventoryItemData;
			if(item != null) {
				return CanAdd(item, amount, out exceeded);
			}

			var pack = data as ItemPackData;
			if(pack == null) {
				exceeded = 0;
				return false;
			}

			// amount is decremented before the body runs, so amount + 1 is the remaining pack
			// count; the first pass checks each item's total for all packs at once, e.g. 2 packs
			// of 3 checks 6, and later passes check smaller totals.
			while(amount-->0) {
				foreach(var i in pack.Items) {
					if(!CanAdd(i.Item, i.Amount * (amount + 1), out exceeded)) {
						return false;
					}
				}
			}

			exceeded = 0;
			return true;
		}

		/// <summary>
		/// Goes through the clamping setter, so AmountChanged fires for each item that was nonzero.
		/// </summary>
		public void RemoveAll<T>() where T : InventoryItemData {
			foreach(var item in _data.GetItems<T>()) {
				_items[item].Amount = 0;
			}
		}

		public void Remove(InventoryItemData data) {
			Remove(data, 1);
		}

		public void Remove(InventoryItemData data, int amount) {
			// Goes through the clamping setter, so removing more than is held leaves 0.
			_items[data].Amount -= amount;
		}

		#endregion

		#region Notify

		public HashSet<InventoryItemData> Notify { get { return _notify; } }

		public IList<T> GetNotify<T>() where T : InventoryItemData {
			return _notify.OfType<T>().ToList();
		}

		public void ClearNotify<T>() where T : InventoryItemData {
			// Compares the exact runtime type, so subclasses of T stay in the set, whereas
			// GetNotify uses OfType and includes them.
			_notify.RemoveWhere(i => i.GetType() == typeof(T));
		}

		#endregion

		#region ISaveable implementation

		private enum SaveTag {
			Items,
			Notify
		}

		public SaveValue Save(SaveDocument document) {
			var o = new SaveObject();
			
			var items = new SaveObject();
			foreach(var item in _items) {
				// Keyed by UniqueId so Load can map entries back through FindItem.
				items[item.Key.UniqueId] = item.Value.Save(document);
			}
			o[SaveTag.Items] = items;

			var notify = new SaveArray();
			foreach(var n in _notify) {
				notify.Add(n.UniqueId);
			}
			o[SaveTag.Notify] = notify;

			return o;
		}

		public void Load(SaveValue saveValue, SaveDocument document) {

			var o = saveValue as SaveObject;
			if(o == null) {
				return;
			}

			// Saved entries whose id is no longer configured are skipped, and configured items
			// missing from the save keep their initial amount.
			var items = o[SaveTag.Items] as SaveObject;
			if(items != null) {
				foreach(var item in items) {
					var data = _data.FindItem(item.Key);
					ItemType type;
					if(data != null && _items.TryGetValue(data, out type)) {
						type.Load(item.Value, document);
					}
				}
			}

			var notify = o[SaveTag.Notify] as SaveArray;
			if(notify != null) {
				foreach(var n in notify) {
					// Each notify entry is cast to string, the form Save writes.
					var datum = _data.FindItem((string)n);
					if(datum != null) {
						_notify.Add(datum);
					}
				}
			}
		}

		#endregion

		#region InventoryData class

		[System.Serializable]
		public class InventoryData {

			[System.Serializable]
			public class InitialItem {

				[SerializeField] private InventoryItemData _item;
				[SerializeField] private int _amount;

				public InventoryItemData Item { get { return _item; } }
				public int Amount { get { return _amount; } }
			}

			#region Serialized Variables

			[SerializeField] private List<InitialItem> _initialItems;
			[SerializeField] private List<InventoryItemData> _items;

			#endregion

			#region Accessors

			public List<InitialItem> InitialItems { get { return _initialItems; } }
			public List<InventoryItemData> Items { get { return _items; } }

			public IEnumerable<T> GetItems<T>() where T : InventoryItemData {
				return _items.OfType<T>();
			}

			public InventoryItemData FindItem(string id) {
				return _items.Find((InventoryItemData d) => d.UniqueId == id);
			}

			#endregion
		}

		#endregion

		#region ItemType class

		public class ItemType : ISaveable {

			#region Private Variables

			private InventoryItemData _data;
			private int _amount;

			#endregion

			#region Public Variables

			public event System.Action<int> AmountChanged;

			#endregion

			#region Constructor

			public ItemType(InventoryItemData data) {
				_data = data;
			}

			#endregion

			#region Accessors

			public InventoryItemData Data { get { return _data; } }
			public int Amount {
				get {
					return _amount;
				}
				set {

					// Clamps to 0..MaxQuantity: with max 5, setting 8 stores 5 and setting -2
					// stores 0; no event fires when the clamped value equals the current one.
					int clamped = Mathf.Max(Mathf.Min(value, _data.MaxQuantity), 0);

					if(_amount == clamped) {
						return;
					}

					int oldAmount = _amount;
					_amount = clamped;
					
					if(AmountChanged != null) {
						AmountChanged(oldAmount);
					}
				}
			}
			public bool IsMaxedOut { get { return _amount >= _data.MaxQuantity; } }
	
			public bool CanAdd(int amount) {
				int exceeded;
				return CanAdd(amount, out exceeded);
			}

			public bool CanAdd(int amount, out int exceeded) {
				// Example: holding 4 of max 5, adding 3 gives exceeded 2 and false, while adding 1
				// gives 0 and true.
				exceeded = Mathf.Max(_amount + amount - _data.MaxQuantity, 0);
				return exceeded == 0;
			}

			/// <summary>
			/// Writes the field directly, so AmountChanged listeners and the notify set are not
			/// updated.
			/// </summary>
			public void SetAmount(int amount) {
				_amount = Mathf.Max(Mathf.Min(amount, _data.MaxQuantity), 0);
			}

			#endregion

			#region ISaveable implementation

			private enum SaveTag {
				Amount
			}

			public SaveValue Save(SaveDocument document) {
				var o = new SaveObject();
				o[SaveTag.Amount] = Amount;
				return o;
			}

			public void Load(SaveValue saveValue, SaveDocument document) {
				var o = saveValue as SaveObject;
				if(o == null) {
					return;
				}
				// Writes the field directly: no clamping and no AmountChanged, so loaded amounts
				// trigger no notifications.
				_amount = (int)o[SaveTag.Amount];
			}

			#endregion
		}

		#endregion
	}
}
