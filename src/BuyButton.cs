/*
 * Fills the store button for one item: a real-money price when it has an IAP id, a coin price
 * otherwise; presses are forwarded to EventButtonPressed.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour
{
	[SerializeField] private UILabel _price;
	[SerializeField] private UILabel _priceIap;

	[SerializeField] private GameObject _iapBG;
	[SerializeField] private GameObject _softBG;

	[SerializeField] private GameObject _Offer;
	[SerializeField] private UILabel _percentage;
	[SerializeField] private UILabel _originalPrice;

	public System.Action EventButtonPressed;

	public void Setup(StoreItem storeItem)
	{
		if(storeItem.IapId != null)
		{
			AMenu.LogString(storeItem.name +"   "+ storeItem.SoftCurrencyCost);
			_iapBG.SetActive(true);
			_softBG.SetActive(false);
			_Offer.SetActive(false);
			
			// When no product info is returned, the localized get-it text is shown instead of a
			// price.
			Iap.ProductInfo infoIap = App.Store.ProductInfo(storeItem, 1);
			if(infoIap != null)
			{
				_priceIap.text = infoIap.CurrencyCode + " " + infoIap.Price;
			}
			else
			{
				_priceIap.text = Localization.Get("PopupButtonGetIt");
			}
		}
		else
		{
			_iapBG.SetActive(false);
			_softBG.SetActive(true);
			_Offer.SetActive(false);
		
			// A coin item with a matching offer also shows its discount as a whole percent, e.g.
			// 0.25 shown as 25%, and the price before the offer.
			AirplaneStoreItem offer = App.Offers.OffersList.Find(x => x.Item.UniqueId == storeItem.Item.UniqueId);
			if(offer)
			{
				_Offer.SetActive(true);
				_price.text = string.Format("{0:N0}", storeItem.SoftCurrencyCost); 
				_percentage.text = ((int)(offer.SoftCurrencyDiscount*100)).ToString()+"%";
				_originalPrice.text = string.Format("{0:N0}", offer.OriginalPrice); 
			}
			else
			{
				_price.text = string.Format("{0:N0}", storeItem.SoftCurrencyCost); 
			}
		}
	}
	
	public void ButtonPress()
	{
		if(EventButtonPressed != null)
		{
			EventButtonPressed();
		}
	}
}
