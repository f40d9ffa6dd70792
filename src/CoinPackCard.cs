/*
 * Shows one coin pack's amount, thumbnail, name and real-money price, and buys it through the
 * store, raising EventBoughtItem after success.
 */
using UnityEngine;

class CoinPackCard : MonoBehaviour 
{
	[SerializeField] private CoinsPackData _coinPacks;
	[SerializeField] private UILabel _realPrices = null;
	[SerializeField] private UILabel _gameCoins = null;
	[SerializeField] private UITexture _textures = null;
	[SerializeField] private UILabel _packName = null;

	public System.Action EventBoughtItem;

	void OnEnable()
	{
		_gameCoins.text = string.Format("{0:N0}", ((SoftCurrencyStoreItem)_coinPacks.StoreItem).Amount);
		_textures.mainTexture = _coinPacks.Thumbnail2D;
		_packName.text = _coinPacks.Name;
		
		Iap.ProductInfo info = App.Store.ProductInfo((SoftCurrencyStoreItem)_coinPacks.StoreItem, 1);
		if(info != null)
		{
			_realPrices.text = ""+info.CurrencyCode +" "+ info.Price;
		}
		else
		{
			_realPrices.text = Localization.Get("PopupButtonGetIt");
		}
	}

	public void Buy()
	{
		App.Store.Buy(_coinPacks.StoreItem, (result) =>
		{
			// Check if this object is still valid
			if (this == null)
			{
				return;
			}
		
			if (result == Store.BuyResult.Succeeded)
			{
				if (EventBoughtItem != null)
				{
					EventBoughtItem();
				}
				
				Analytics.CurrencyVariation("IAP", _coinPacks.StoreItem, ((SoftCurrencyStoreItem)_coinPacks.StoreItem).Amount);
			}
		});
	}
}
