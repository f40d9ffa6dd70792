/*
 * Picks one discounted airplane offer that the player can almost afford, then shows it with a 3D
 * model, the discounted price, the discount percentage and the original price. A caller first runs
 * the public FindOffer. It stores the chosen offer in _selected and the discount in _discount, and
 * Show and ButtonPressed both read that shared state afterwards. ButtonPressed either charges the
 * discounted price or opens a popup asking to get more coins. A back press opens a leave-or-stay
 * popup. Each popup handler removes both popup subscriptions before it acts, and every leaving
 * path goes through Exit to the mission select screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OneTimeOfferScreen : UIScreen
{
    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private List<Offer> _possibleOffers;

    [SerializeField]
    private int _maxDiff = 45000;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _price;

    [SerializeField]
    private UILabel _percentage;

    [SerializeField]
    private UILabel _originalPrice;

    private Offer _selected;

    private GameObject _model;

    /// <summary>
    /// Fraction taken off the cost, set by FindOffer. At 0.8 the player pays 20% of
    /// SoftCurrencyCost.
    /// </summary>
    private float _discount;

    private ScreenController _screenController;
    private TopBarController _topBarController;

    /// <summary>
    /// Inspector entry that pairs a store item with the uniform scale applied to the spawn point
    /// when that item's model is shown.
    /// </summary>
    [Serializable]
    public class Offer
    {
        [SerializeField]
        private StoreItem _storeItem;

        [SerializeField]
        private float _modelScale;

        public StoreItem StoreItem
        {
            get
            {
                return _storeItem;
            }
        }

        public float ModelScale
        {
            get
            {
                return _modelScale;
            }
        }
    }

    private void Awake()
    {
        // These lookups run once. OnEnable, OnDisable and the popup handlers depend on them being
        // found.
        _screenController = FindObjectOfType<ScreenController>();
        _topBarController = FindObjectOfType<TopBarController>();
    }

    private void OnEnable()
    {
        // The handlers are added while the screen is enabled and removed in OnDisable, so the top
        // bar reaches this screen only while it is visible.
        _topBarController.RegisterBack(BackPressed);
        _topBarController.EventMoreCoinsPressed += MoreCoinsPressed;
        // Restarts the spawn point's tween from its start on every enable, if the spawn point has
        // one.
        UITweener tween = _spawnPoint.GetComponent<UITweener>();
        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    private void OnDisable()
    {
        _topBarController.UnregisterBack(BackPressed);
        _topBarController.EventMoreCoinsPressed -= MoreCoinsPressed;
    }

    /// <summary>
    /// Returns true only when an offer was found and its airplane data is ready. When the data is
    /// not ready, it requests the data and returns false, so a later call can succeed. The 50%
    /// discount is tried only when nothing qualifies at 80%. For example, a cost of 100000 gives
    /// 20000 at 80% off and 50000 at 50% off.
    /// </summary>
    public bool FindOffer()
    {
        _discount = 0.8f;
        _selected = FindOffer(_discount);
        if (_selected == null)
        {
            _discount = 0.5f;
            _selected = FindOffer(_discount);
        }
        if (_selected == null)
        {
            return false;
        }
        else
        {
            if (_selected == null || _selected.StoreItem == null || _selected.StoreItem.Item == null)
            {
                return false;
            }
            AirplaneData airplane = _selected.StoreItem.Item as AirplaneData;
            // Readiness is tracked on the airplane data. Request starts loading it, and the offer
            // counts as unavailable until it is ready.
            if (!airplane.IsReady)
            {
                airplane.Request();
                return false;
            }
        }
        return _selected != null;
    }

    /// <summary>
    /// Readiness is checked again because it can change after FindOffer. With no selection, or with
    /// data that is not ready, the screen leaves for mission select instead of showing.
    /// </summary>
    public override void Show()
    {
        if (_selected != null)
        {
            AirplaneData airplane = _selected.StoreItem.Item as AirplaneData;
            if (!airplane.IsReady)
            {
                airplane.Request();
                Exit();
                return;
            }
            // This matches the formula in ButtonPressed, so the shown price is the charged price.
            // For example, a cost of 30000 at 0.8 gives 6000, and the percentage label reads 80%.
            int price = Mathf.RoundToInt(_selected.StoreItem.SoftCurrencyCost * (1 - _discount));
            
            _name.text = _selected.StoreItem.Item.Name;
            _price.text = string.Format("{0:N0}", price);
            _percentage.text = ((int)(_discount * 100)).ToString() + "%";
            _originalPrice.text = string.Format("{0:N0}", _selected.StoreItem.SoftCurrencyCost);

            // Removes the previous model so that repeated Show calls do not stack models under the
            // spawn point.
            Destroy(_model);
            GameObject model = Instantiate(airplane.AirplaneHangar) as GameObject;
            if (model == null)
            {
                Exit();
                return;
            }
            _model = model;
            // The model is reset to local identity under the spawn point. Its size on screen comes
            // from the spawn point scale set below.
            model.transform.parent = _spawnPoint;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;

            _spawnPoint.transform.localScale = new Vector3(_selected.ModelScale, _selected.ModelScale, _selected.ModelScale);

            // The model is hidden now and reactivated 0.2 s later through ShowItem.
            HideItem();
            ShowItem();
            base.Show();
			Analytics.OneTimeOfferDisplayed (_selected.StoreItem);

        }
        else
        {
            Exit();
        }
    }

    private void ShowItem()
    {
        // Invoke calls the method by its name string, so renaming ShowItemDelay stops the model
        // from reappearing, with no compile error.
        Invoke("ShowItemDelay", 0.2f);
    }

    private void ShowItemDelay()
    {
        _spawnPoint.gameObject.SetActive(true);
    }

    private void HideItem()
    {
        _spawnPoint.gameObject.SetActive(false);
    }

    /// <summary>
    /// Skips airplanes the player already owns. Among the rest it picks the offer whose discounted
    /// price exceeds the balance by the smallest positive amount below _maxDiff. Prices at or below
    /// the balance never qualify, and on a tie the earlier list entry is kept. For example, with a
    /// balance of 10000 and prices of 12000 and 11000, the 11000 offer wins with a difference of
    /// 1000. It returns null when nothing qualifies.
    /// </summary>
    private Offer FindOffer(float discount)
    {
        int current = App.User.SoftCurrency;
        Offer bestOffer = null;
        int smallestDiff = int.MaxValue;

        foreach(Offer offer in _possibleOffers)
        {
            if(App.User.Inventory.Contains(offer.StoreItem.Item as AirplaneData))
                continue;

            int price = Mathf.RoundToInt(offer.StoreItem.SoftCurrencyCost * (1 - discount));
            int diff = price - current;

            if (diff > 0 && diff < _maxDiff && diff < smallestDiff)
            {
                smallestDiff = diff;
                bestOffer = offer;
            }
        }

        return bestOffer;
    }

    public void ButtonPressed()
    {
        if (_selected != null)
        {
            // The model is hidden while a popup may cover it. The popup handlers bring it back.
            HideItem();

            int price = Mathf.RoundToInt(_selected.StoreItem.SoftCurrencyCost * (1 - _discount));

            if (App.User.SoftCurrency < price)
            {
                InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
                popup.Show();
                popup.Setup(Localization.Get("PopupTitleMoreCoins"), 
				            Localization.Get("PopupMoreCoinsNeeded"),
						    InfoPopupScreen.PopupButtonNo, 
						    InfoPopupScreen.PopupButtonGetCoins);
                // Both popup handlers remove both subscriptions, so a later press does not stack
                // duplicate handlers.
                popup.EventButtonPressed += GetMoreCoinsPressed;
                popup.EventCancelPressed += NoCoinsRegisters;
            }
            else
            {
                // Coins are taken and the game saved only when Apply reports success. Analytics
                // then records the spend as a negative variation.
                if (_selected.StoreItem.Apply(1))
                {
                    App.User.SoftCurrency -= price;
                    App.SaveGame();
                    Analytics.CurrencyVariation("Airplane", _selected.StoreItem, -price);
                    Analytics.PurchaseItem(_selected.StoreItem);
                    Analytics.PurchaseOneTimeOffer(_selected.StoreItem);
                    Exit();
                }
            }
        }
    }

    /// <summary>
    /// The player chose to get coins. Both subscriptions are removed, and then the store opens on
    /// coins.
    /// </summary>
    private void GetMoreCoinsPressed()
    {
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= GetMoreCoinsPressed;
        popup.EventCancelPressed -= NoCoinsRegisters;
        MoreCoinsPressed();
    }

    /// <summary>
    /// The player declined. The model is shown again and both subscriptions are removed.
    /// </summary>
    private void NoCoinsRegisters()
    {
        ShowItem();
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= GetMoreCoinsPressed;
        popup.EventCancelPressed -= NoCoinsRegisters;
    }

    public void BackPressed()
    {
        // Ignored while the info popup is already open, so a repeated back press does not re-add
        // the popup handlers.
        if(_screenController.GetScreen<InfoPopupScreen>().IsActive())
        {
            return;
        }
        HideItem();
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
        // The popup's button event keeps the player on the offer, and its cancel event leaves the
        // screen.
        popup.EventButtonPressed += BackOffer;
        popup.EventCancelPressed += ExitAnyway;
        popup.Setup(Localization.Get("PopupTitleWarning"), 
		            Localization.Get("PopupQuitOneTimeOffer"),
                    InfoPopupScreen.PopupButtonLeave, 
                    InfoPopupScreen.PopupButtonStay);
        popup.Show();
    }

    private void ExitAnyway()
    {
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= BackOffer;
        popup.EventCancelPressed -= ExitAnyway;
        Exit();
    }

    private void BackOffer()
    {
        ShowItem();
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= BackOffer;
        popup.EventCancelPressed -= ExitAnyway;
    }

    private void Exit()
    {
        _screenController.ShowScreen<MissionSelectController>();
    }

    private void MoreCoinsPressed()
    {
        // Opens the store on its coin section only if the store is not already active.
        StoreBoxScreen store = _screenController.GetScreen<StoreBoxScreen>();
        if (!store.IsActive())
        {
            _screenController.ShowScreen<StoreBoxScreen>();
            store.ShowCoins();
        }
    }
}
