/*
 * Store card for one item package. On enable it fills in the names of the first two items, the
 * thumbnail, the pack name and the real-money price from App.Store. When every item is already in
 * the inventory, the price text is replaced by an owned text. Buy shows an "already owned" popup,
 * a conflict popup when some items are owned (the purchase goes ahead only on confirm), or buys at
 * once. RealBuy runs the store purchase and, on success, raises EventBoughtItem, rechecks
 * ownership and logs any soft currency gained.
 */
using UnityEngine;
using System;

public class PackageCard : MonoBehaviour 
{
    [SerializeField]
    private PackageData _packagePack;
    [SerializeField]
    private UILabel _realPrices;
    [SerializeField]
    private UILabel _aiplane1;
    [SerializeField]
    private UILabel _aiplane2;
    [SerializeField]
    private UITexture _textures;
    [SerializeField]
    private UILabel _packName;

    public Action EventBoughtItem;

    /// <summary>
    /// This is only ever set to true, so once a card counts as owned it stays owned while the
    /// component exists.
    /// </summary>
    private bool _owned;
    
    private void OnEnable()
    {
        // The pack must have at least one item, because Items[0] is read without a check.
        _aiplane1.text = _packagePack.Items[0].Item.Name;
        if (_packagePack.Items.Count > 1)
        {
            _aiplane2.text = _packagePack.Items[1].Item.Name;
        }
        else
        {
            _aiplane2.text = string.Empty;
        }

        _textures.mainTexture = _packagePack.Thumbnail2D;
        _packName.text = _packagePack.Name;
        

        Iap.ProductInfo info = App.Store.ProductInfo((PackageStoreItem)_packagePack.StoreItem, 1);
        if (info != null)
        {
            // Shows the currency code, a space and the price, for example "USD 0.99". When the
            // store has no product info, a localized label is shown instead.
            _realPrices.text = string.Empty + info.CurrencyCode + " " + info.Price;
        }
        else
        {
            _realPrices.text = Localization.Get("PopupButtonGetIt");
        }

        int count = 0;
        foreach(ItemPackData.PackItem item in _packagePack.Items)
        {
            if(App.User.Inventory.Contains(item.Item))
            {
                count++;
            }
        }

        // Equal counts mean every pack item is already owned.
        if(count == _packagePack.Items.Count)
        {
            _owned = true;
        }

        if(_owned)
        {
            _realPrices.text = Localization.Get("AirplaneSelectOwned");
        }

    }

    public void Buy()
    {
        InfoPopupScreen popup; 

        if (_owned)
        {
            popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            popup.Show();
            popup.Setup(Localization.Get("PopupTitleOwned"),
                        Localization.Get("PopupAllPackItensOwned"), InfoPopupScreen.PopupButtonOK);
            return;
        }

        bool conflictExists = false;

        string itemConflict = string.Empty;

        // Only the first owned item found is named in the conflict message.
        foreach (ItemPackData.PackItem item in _packagePack.Items)
        {
            if (App.User.Inventory.Contains(item.Item))
            {
                conflictExists = true;
                itemConflict = item.Item.Name;
                break;
            }
        }

        if(conflictExists)
        {
            popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            popup.Show();
            popup.Setup(Localization.Get("PopupTitleConflict"), 
			            string.Format(Localization.Get("PopupOneItemPackOwned"), itemConflict),
                        InfoPopupScreen.PopupButtonCancel,
                        InfoPopupScreen.PopupButtonBuy);
            // RealBuy calls Unregister itself, so either popup choice removes both subscriptions.
            popup.EventButtonPressed += RealBuy;
            popup.EventCancelPressed += Unregister;
        }
        else
        {
            RealBuy();
        }
    }

    private void RealBuy()
    {
        // Balance before the purchase, used to log how much soft currency the purchase added.
        int before = App.User.SoftCurrency;
        Unregister();
        App.Store.Buy(_packagePack.StoreItem, delegate(Store.BuyResult result)
        {

            // Unity's overloaded equality makes this true once the card has been destroyed while
            // the purchase was pending, so the callback skips destroyed labels.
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

                int count = 0;
                foreach(ItemPackData.PackItem item in _packagePack.Items)
                {
                    if(App.User.Inventory.Contains(item.Item))
                    {
                        count++;
                    }
                }

                if(count == _packagePack.Items.Count)
                {
                    _owned = true;
                }

                if (_owned)
                {
                    _realPrices.text = Localization.Get("AirplaneSelectOwned");
                }

                // Only a gain is logged. For example, going from 1000 before to 6000 after logs
                // 5000.
                if (App.User.SoftCurrency > before)
                {
                    Analytics.CurrencyVariation("IAP", _packagePack.StoreItem, App.User.SoftCurrency - before);
                }
            }

        });
    }

    /// <summary>
    /// In C#, removing a handler that was never added has no effect, so RealBuy can call this on a
    /// direct purchase too.
    /// </summary>
    private void Unregister()
    {
        InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= RealBuy;
        popup.EventCancelPressed -= Unregister;
    }
}
