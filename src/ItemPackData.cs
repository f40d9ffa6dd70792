/*
 * Models a pack as a serialized list of inventory items, each with an amount. It can sum those
 * amounts over the whole pack or over items of one type only. IsPackOf combines a type check with
 * that per-type sum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemPackData : ItemData
{
    [Serializable]
    public class PackItem
    {
        [SerializeField]
        private InventoryItemData _item;

        [SerializeField]
        private int _amount;

        public InventoryItemData Item
        {
            get
            {
                return this._item;
            }
        }

        public int Amount
        {
            get
            {
                return this._amount;
            }
        }
    }

    [SerializeField]
    private List<PackItem> _items;

    public List<PackItem> Items
    {
        get
        {
            return this._items;
        }
    }

    public int TotalAmount
    {
        get
        {
            int total = 0;
            foreach (PackItem packItem in _items)
            {
                total += packItem.Amount;
            }
            return total;
        }
    }

    public int AmountOfType<T>() where T : InventoryItemData
    {
        int total = 0;
        foreach (PackItem packItem in this._items)
        {
            // The is test also matches subclasses of T and fails for null items. For example,
            // entries T:3 and other:2 give 3.
            if (packItem.Item is T)
            {
                total += packItem.Amount;
            }
        }
        return total;
    }

    public static bool IsPackOf<T>(ItemData item) where T : InventoryItemData
    {
        // If the matching amounts sum to zero or less, the result is false.
        return item is ItemPackData && ((ItemPackData)item).AmountOfType<T>() > 0;
    }
}
