/// <summary>
/// Adds overridable Notify and MaxQuantity to item data, with defaults of false and int.MaxValue.
/// </summary>
public abstract class InventoryItemData : ItemData
{
    public virtual bool Notify
    {
        get
        {
            return false;
        }
    }

    public virtual int MaxQuantity
    {
        get
        {
            return int.MaxValue;
        }
    }
}
