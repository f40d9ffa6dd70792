// A pack of coins: its store item is a SoftCurrencyStoreItem that credits the coins.
public class CoinsPackData : InventoryItemData
{
}
