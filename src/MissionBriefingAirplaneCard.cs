/*
 * Card for one airplane on the mission briefing. Setup shows the name, thumbnail and recommended
 * marker, and exactly one of the fly, soft-currency buy or in-app-purchase buy buttons, based on
 * ownership and the store item. For unowned planes it also shows a discount badge when an offer
 * matches. OnButtonPress sends the airplane stored by Setup through EventAirplaneSelected, so
 * Setup must run first.
 */
using UnityEngine;

public class MissionBriefingAirplaneCard : MonoBehaviour {

  public System.Action<AirplaneData> EventAirplaneSelected;

  public void Setup(AirplaneData airplane, AirplaneData recomendedAirplane) {
    _airplane = airplane;
    bool recomended = airplane == recomendedAirplane;
    _titleLabel.text = airplane.Name;
    _recomendedGroup.SetActive(recomended);
    _texture.mainTexture = airplane.Thumbnail2D;

    // An owned plane shows only the fly button, and any offer badge is hidden.
    if (App.User.Inventory[airplane].Amount > 0) {
      _offer.SetActive(false);
      _flyButton.SetActive(true);
      _buySoftButton.SetActive(false);
      _buyIapButton.SetActive(false);
    }
    else {
      // A store item with an IAP id is sold for real money; otherwise it is priced in soft
      // currency.
      if (airplane.StoreItem.IapId != null) {
        _flyButton.SetActive(false);
        _buySoftButton.SetActive(false);
        _buyIapButton.SetActive(true);
        Iap.ProductInfo product = App.Store.ProductInfo(airplane.StoreItem, 1);
        // When no product info comes back, a localized label replaces the price; otherwise it
        // shows currency code and price.
        _priceIapLabel.text = product == null ? Localization.Get("PopupButtonGetIt") : product.CurrencyCode + " " + product.Price;
      }
      else {
        _flyButton.SetActive(false);
        _buySoftButton.SetActive(true);
        _buyIapButton.SetActive(false);
        _priceSoftLabel.text = airplane.StoreItem.SoftCurrencyCost.ToString();
      }

      // Offers are matched by UniqueId. The percentage is truncated, so a 0.255 discount shows
      // "25%".
      AirplaneStoreItem discountedPlane = App.Offers.OffersList.Find(x => x.Item.UniqueId == _airplane.UniqueId);
      if (discountedPlane) {
        _offer.SetActive(true);
        _offerPercentage.text = ((int)(discountedPlane.SoftCurrencyDiscount * 100)).ToString() + "%";
      }
      else {
        _offer.SetActive(false);
      }

    }
  }

  public void OnButtonPress() {
    if (EventAirplaneSelected != null)
      EventAirplaneSelected(_airplane);
  }

  [SerializeField] private UILabel _titleLabel;
  [SerializeField] private UITexture _texture;
  [SerializeField] private GameObject _recomendedGroup;
  [SerializeField] private GameObject _flyButton;
  [SerializeField] private GameObject _buySoftButton;
  [SerializeField] private GameObject _buyIapButton;
  [SerializeField] private UILabel _priceSoftLabel;
  [SerializeField] private UILabel _priceIapLabel;
  [SerializeField] private GameObject _offer;
  [SerializeField] private UILabel _offerPercentage;

  private AirplaneData _airplane;
}
