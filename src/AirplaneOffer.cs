/*
 * Offers to sell an airplane after a failed mission. ShowOffer picks the offered airplane and
 * displays the screen, and Buy later purchases that same airplane. ShowOffer must run first so
 * that Buy has an airplane to buy.
 */
using UnityEngine;

public class AirplaneOffer : UIScreen {
    
    [SerializeField]
    private UILabel                 _title;         
    [SerializeField]
    private UITexture               _image;

    private AirplaneData            _offerAirplane;
    
    public System.Action EventBought;
    
    
	public void ShowOffer ()
    {
        MissionData data = App.User.Regions.SelectedLevel as MissionData;
        AirplaneData offerAirplane = null;
        // Takes the first mission airplane that has a purchase id and is not already in the
        // inventory. If there is none, the screen is not shown.
        foreach ( AirplaneData item in data.MissionAirplanes )
        {
            if ( item.StoreItem.IapId != null && !App.User.Inventory.Contains(item) )
            {               
                offerAirplane = item;
                break;
            }   
        }

        if ( offerAirplane != null )
        {
            _offerAirplane    = offerAirplane;
            _image.mainTexture = _offerAirplane.Thumbnail2D;
            _title.text = string.Format(Localization.Get("MissionFailOfferDesc"), _offerAirplane.Name);
            
            // Starts loading the airplane's assets while the offer is on screen, so that it may be
            // ready by the time it is bought.
            if ( !offerAirplane.IsReady )
            {
                offerAirplane.Request();
            }
            
            Show ();    
        }
    }

    public void Buy ()
    {
        App.Store.Buy (_offerAirplane.StoreItem, (Store.BuyResult result) =>
        {
            // The Unity null check skips the callback if this screen was destroyed while the
            // purchase was pending.
            if ( this == null )
            {
                return;
            }
            if ( result == Store.BuyResult.Succeeded )
            {
                // EventBought is raised only if the airplane is already ready. Analytics and Hide
                // still run when it is not.
                if ( EventBought != null && _offerAirplane.IsReady )
                {
                    EventBought();
                }
                Analytics.PurchaseMissionFailOffer(_offerAirplane.StoreItem);
                
                Hide();
            }
        } );        
    } 
}
