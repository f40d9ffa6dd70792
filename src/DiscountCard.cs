/*
 * Drives one discounted airplane offer card. SetAirplane fills in the name, the discount
 * percentage, the image and the prices, and records whether the player already owns the plane. Buy
 * reads that ownership flag: an owned plane gets an info popup, and any other plane starts a store
 * purchase. On a successful purchase the card raises EventBoughtItem, then re-checks the inventory
 * and switches its price label to the owned text.
 */
using System;
using UnityEngine;

public class DiscountCard : MonoBehaviour
{
[SerializeField] private AirplaneStoreItem _airplane;
[SerializeField] private UILabel _realPrice;
[SerializeField] private UILabel _oldPrice;
[SerializeField] private UILabel _aiplaneName;
[SerializeField] private UILabel _discountLabel;
[SerializeField] private UITexture _textures;

public Action EventBoughtItem;

/// <summary>
/// Fraction of the price taken off. SetAirplane overwrites it through Discount before anything is
/// displayed.
/// </summary>
private float _discount = 0.1f;
/// <summary>
/// Set by SetAirplane and by a successful purchase. Buy reads it to choose between the popup and a
/// real purchase.
/// </summary>
private bool _owned = false;

public float Discount
{
get { return _discount; }
set { _discount = value; }
}

public void SetAirplane(AirplaneStoreItem item, float discount, Texture texture)
{
gameObject.SetActive(true);
Discount = discount;
_airplane = item;

_textures.mainTexture = texture;

_aiplaneName.text = _airplane.Item.Name;
// The fraction is shown as a percentage, so a discount of 0.4 is displayed as 40%.
_discountLabel.text = string.Empty + (_discount * 100) + "%";

// Reset before the inventory check, because the same card can be reused for a different plane.
_owned = false;
if (App.User.Inventory.Contains(_airplane.Item as AirplaneData))
{
_owned = true;
}

if (_owned)
{
_realPrice.text = Localization.Get("AirplaneSelectOwned");
_oldPrice.text = string.Empty;
}
else
{
Iap.ProductInfo info = App.Store.ProductInfo(_airplane, 1);

if (info != null)
{
// Discounted price, taken from the product info of the discounted store item.
_realPrice.text = string.Empty + info.CurrencyCode + " " + info.Price;

// The undiscounted price comes from the plane's regular store item and is struck through with the
// label's [s] markup.
Iap.ProductInfo oldInfo = App.Store.ProductInfo(_airplane.Item.StoreItem, 1);

if (oldInfo != null)
{
_oldPrice.text = "[s]" + oldInfo.CurrencyCode + " " + oldInfo.Price + "[/s]";
}
else
{
_oldPrice.text = string.Empty;
}
}
else
{
_oldPrice.text = string.Empty;
// With no discounted price available, a call-to-action text is shown instead and the old price is
// blanked.
_realPrice.text = Localization.Get("PopupButtonGetIt");
}
}
}

public void Buy()
{
if (_owned)
{
InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
popup.Show();
popup.Setup(Localization.Get("PopupTitleOwned"), Localization.Get("PopupAllPackItensOwned"), InfoPopupScreen.PopupButtonOK);
}
else
{
RealBuy();
}
}

private void RealBuy()
{
Unregister();

App.Store.Buy(_airplane, result =>
{
// Unity reports a destroyed object as null, so the callback stops here if the card is gone before
// the purchase completes.
if (this == null) return;

if (result == Store.BuyResult.Succeeded)
{
if (EventBoughtItem != null)
{
// Listeners run before the ownership re-check below.
EventBoughtItem();
}

if (App.User.Inventory.Contains(_airplane.Item as AirplaneData))
{
_owned = true;
}

if (_owned)
{
_realPrice.text = Localization.Get("AirplaneSelectOwned");
}
}
});
}

private void Unregister()
{
InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
popup.EventButtonPressed -= RealBuy;
popup.EventCancelPressed -= Unregister;
}
}
