/*
 * Lets each inventory item asset set a notify flag and a quantity cap in the Inspector, overriding
 * the base class's fixed defaults.
 */
using UnityEngine;

public class GenericItemData : InventoryItemData
{
    [SerializeField]
    private bool _notify;

    /// <summary>
    /// Starting at int.MaxValue, the same as the base, means an unedited asset has no real cap.
    /// </summary>
    [SerializeField]
    private int _maxQuantity = int.MaxValue;

    public override bool Notify
    {
        get
        {
            return this._notify;
        }
    }

    public override int MaxQuantity
    {
        get
        {
            return this._maxQuantity;
        }
    }
}
