/// <summary>
/// Buying adds the airplane to the inventory and selects it, ignoring quantity and always reporting
/// success.
/// </summary>
public class AirplaneStoreItem : DiscountableStoreItem
{
    public override bool Apply(int quantity)
    {
        App.User.Inventory.Add(Item);
        App.User.SelectedAirplane = Item as AirplaneData;
        return true;
    }
}
