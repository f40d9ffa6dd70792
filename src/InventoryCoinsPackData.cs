// A coins pack given as an item of a package.
public class InventoryCoinsPackData : CoinsPackData
{
}
