/*
 * Grants a package. Each item the inventory can accept is added, coin packs also apply their own
 * store item once, and any airplane in the pack becomes the selected airplane even if it was not
 * newly added. The quantity is ignored, and the result is always true.
 */
using UnityEngine;

public class PackageStoreItem : StoreItem 
{
    public override bool Apply(int quantity)
    {
        foreach(ItemPackData.PackItem item in (Item as PackageData).Items)
        {
            if(App.User.Inventory.CanAdd(item.Item))
            {
                App.User.Inventory.Add(item.Item);
                if(item.Item is InventoryCoinsPackData)
                {
                    InventoryCoinsPackData coins = item.Item as InventoryCoinsPackData;
                    coins.StoreItem.Apply(1);
                }
            }

            if(item.Item is AirplaneData)
            {
                App.User.SelectedAirplane = item.Item as AirplaneData;
            }
        }
        return true;
    }
}
