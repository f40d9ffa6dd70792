using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// This is the script of each plane's button on the "Plane List" screen. Each individual button
/// has a thumbnail image, an eventual discount offer, a "recommended plane" indicator and an
/// ownership indicator.
/// 
/// Buttons also serve the purpose of performing plane selection when pressed ( behavior which 
/// is defined in the script's OnClick() method ).
/// </summary>
public class AirplaneButton : MonoBehaviour
{
    [SerializeField]
    private UILabel             _titleLabel;
    [SerializeField]
    private UITexture           _texture;
    [SerializeField]
    private GameObject          _ownedGroup;
    [SerializeField]
    private GameObject          _offer;
    [SerializeField]
    private UILabel             _offerLabel;
    [SerializeField]
    private GameObject          _recommended;
    [SerializeField]
    private Color               _bgSelected;
    [SerializeField]
    private Color               _labelBgSelected;
    [SerializeField]
    private UISprite            _bgSprite;
    [SerializeField]
    private UISprite            _labelBgSprite;

    [SerializeField]
    private GameObject _powerupThumbnail;
    
    [SerializeField]
    private GameObject _lotteryIcon;   
    

    public Action<AirplaneData> EventAirplaneSelected;
    public Action               EventPress;

    private AirplaneData        _airplane;

    /// <summary>
    /// Assigns the plane shown by this button and whether it is recommended.
    /// </summary>
    public void Setup(AirplaneData airplane, bool recommended)
    {
        _airplane         = airplane;

        _recommended.SetActive(recommended);
        
        UpdateOffer();

        Refresh();
    }

    /// <summary>
    /// Updates the button's UI to reflect the plane's current condition
    /// (owned, not owned, lottery reward, upgrades...) and current offer
    /// information for planes which are not yet owned.
    /// </summary>
    public void Refresh()
    {     
        _titleLabel.text        = _airplane.Name;
        _ownedGroup.SetActive   (App.User.Inventory[_airplane].Amount > 0);
        _texture.mainTexture    = _airplane.Thumbnail2D;
        
        // the lottery check
        if( _airplane.LotteryReward && AMenu.hide_something_ctr )
        {
            _lotteryIcon.SetActive(true);
            _lotteryIcon.GetComponent<UIButton>().enabled = App.User.Inventory[_airplane].Amount <= 0;
        }
        else
        {
            _lotteryIcon.SetActive(false);
        }    
        
        // upgrades check
        if( _airplane.PowerupData != null && AMenu.hide_something_ctr)
        {
            _powerupThumbnail.SetActive(true);
            _powerupThumbnail.GetComponent<UITexture>().mainTexture = _airplane.PowerupData.Thumbnail;
            _powerupThumbnail.GetComponent<UIButton>().enabled = !_airplane.PowerupData.HasUnlocked; 
        }
        else
        {
            _powerupThumbnail.SetActive(false);
        }
        
        UpdateOffer();        
    }
    
    public void PowerupThumbnailPressed()
    {
        if( _airplane.PowerupData != null && !_airplane.PowerupData.HasUnlocked && AMenu.hide_something_ctr) 
        {
            InfoPopupScreen screen = GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            screen.Show();            
            screen.Setup(Localization.Get("PowerUpPopUpTitle"), Localization.Get("PowerUpPopUpMsg"), "Ok");
        }        
    }
    
    public void LotteryIconPressed()
    {
        if( App.User.Inventory[_airplane].Amount <= 0  && AMenu.hide_something_ctr)
        {
            InfoPopupScreen screen = GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            screen.Show();            
            screen.Setup(Localization.Get("LotteryPopUpTitle"), Localization.Get("LotteryPopUpMsg"), "Ok");
        }        
    }    

    /// <summary>
    /// This method is called by PlayerSelect as a notification that a new plane was chosen.
    /// </summary>
    public void SetSelected(AirplaneData plane)
    {
        if (plane == _airplane)
        {
            _bgSprite.color = _bgSelected;
            _labelBgSprite.color = _labelBgSelected;
        }
        else
        {
            _bgSprite.color = Color.white;
            _labelBgSprite.color = Color.white;
        }
    }

    /// <summary>
    /// Notifies listeners that this button's plane was selected.
    /// </summary>
    public void OnClick()
    {
        if (EventAirplaneSelected != null)
        {
            EventAirplaneSelected(_airplane);
        }
    }

    private void OnPress(bool pressed)
    {
        if (EventPress != null)
        {
            EventPress();
        }
    }
    
    private void UpdateOffer ()
    {
        
        AirplaneStoreItem storeItem = App.Offers.OffersList.Find(x => x.Item.UniqueId == _airplane.UniqueId);
        if ( storeItem )
        {
            if ( App.User.Inventory[_airplane].Amount > 0 )
            {
                _offer.SetActive(false);
            }
            else
            {
                _offer.SetActive(true);
                _offerLabel.text = ( (int)(storeItem.SoftCurrencyDiscount * 100f) ).ToString() + "%";
            }
        }
        else
        {
            _offer.SetActive(false);
        }
    }
}
