/*
 * Store item that grants a fixed amount of soft currency for each unit bought.
 */
using UnityEngine;

/// <summary>A store item providing soft currency.</summary>
public class SoftCurrencyStoreItem : StoreItem
{
    /// <summary>Amount of soft currency.</summary>
    [SerializeField]
    private int _amount = 1000;

    /// <summary>Gets the amount of soft currency.</summary>
    public int Amount
    {
        get { return _amount; }
    }

    #region Methods

    /// <summary>Apply this store item.</summary>
    /// <param name="quantity">Quantity to purchase, typically 1</param>
    /// <returns>True if the purchased item is used immediately, otherwise false</returns>
    public override bool Apply(int quantity)
    {
        // Credits the amount times the quantity, e.g. 1000 × 3 adds 3000, and reports the item as
        // used immediately.
        App.User.SoftCurrency += _amount * quantity;
        return true;
    }

    #endregion
}
