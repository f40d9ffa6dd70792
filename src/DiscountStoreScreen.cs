/*
 * Screen that offers three airplanes at 40% or 50% off. The rouletteDiscount A/B test group picks
 * which half of _planes and _planeTextures feeds the three cards. Groups 0 and 1 use plane indices
 * 0–5 and textures 0–2, and every other group uses plane indices 6–11 and textures 3–5. Even plane
 * indices are the 40% offers and odd ones the 50% offers. Any card purchase hides the screen,
 * raises EventBoughtPack and returns to mission select. Pressing back asks for confirmation
 * through the shared info popup before leaving.
 */
using System;
using UnityEngine;

public class DiscountStoreScreen : UIScreen
{
[SerializeField] private UILabel _subtitle;
[SerializeField] private DiscountCard[] Items;

[SerializeField] private AirplaneStoreItem[] _planes;
[SerializeField] private Texture[] _planeTextures;

private ScreenController _screenController;
private TopBarController _topBarController;

public Action EventBoughtPack;

/// <summary>
/// Checks only the 40% planes of the player's group. Returns false only when all three of those
/// planes are already in the inventory.
/// </summary>
public bool PlanesAvailable()
{
	
	if (App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount) ==  0
	    || App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount) == 1 )
	{		
		if (App.User.Inventory.Contains(_planes[0].Item as AirplaneData) &&
			App.User.Inventory.Contains(_planes[2].Item as AirplaneData) &&
		    App.User.Inventory.Contains(_planes[4].Item as AirplaneData))
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	else 
	{
		if (App.User.Inventory.Contains(_planes[6].Item as AirplaneData) &&
			App.User.Inventory.Contains(_planes[8].Item as AirplaneData) &&
			App.User.Inventory.Contains(_planes[10].Item as AirplaneData))
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}

/// <summary>
/// Looks up the controllers once. OnEnable and BackPressed depend on these references.
/// </summary>
private void Awake()
{
_screenController = FindObjectOfType<ScreenController>();
_topBarController = FindObjectOfType<TopBarController>();
}

private void OnEnable()
{
_topBarController.RegisterBack(BackPressed);

// Removing each handler before adding it keeps a single subscription per card when the screen is
// enabled repeatedly.
foreach (DiscountCard dc in Items)
{
dc.EventBoughtItem -= Hide;
dc.EventBoughtItem -= BoughtPack;
dc.EventBoughtItem -= Exit;
dc.EventBoughtItem += Hide;
dc.EventBoughtItem += BoughtPack;
dc.EventBoughtItem += Exit;
}
}

private void OnDisable()
{
_topBarController.UnregisterBack(BackPressed);
_topBarController.ShowCoins(true);
}

/// <summary>
/// With d40 true, cards get the even-index planes at 0.40. Otherwise they get the odd-index planes
/// at 0.50. For example, in group 2 with d40 false, card 0 receives _planes[7] with texture 3.
/// </summary>
public void setDiscount(bool d40)
{

	if (App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount) ==  0
	    || App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount) == 1 )
	{	
	if (d40)
	{
		Items[0].SetAirplane(_planes[0], 0.40f, _planeTextures[0]);
		Items[1].SetAirplane(_planes[2], 0.40f, _planeTextures[1]);	
		Items[2].SetAirplane(_planes[4], 0.40f, _planeTextures[2]);

	}
	else
	{
		Items[0].SetAirplane(_planes[1], 0.50f, _planeTextures[0]);
		Items[1].SetAirplane(_planes[3], 0.50f, _planeTextures[1]);	
		Items[2].SetAirplane(_planes[5], 0.50f, _planeTextures[2]);
	}
	}
	else
	{
		if (d40)
		{
			Items[0].SetAirplane(_planes[6], 0.40f, _planeTextures[3]);
			Items[1].SetAirplane(_planes[8], 0.40f, _planeTextures[4]);	
			Items[2].SetAirplane(_planes[10], 0.40f, _planeTextures[5]);

		}
		else
		{
			Items[0].SetAirplane(_planes[7], 0.50f, _planeTextures[3]);
			Items[1].SetAirplane(_planes[9], 0.50f, _planeTextures[4]);	
			Items[2].SetAirplane(_planes[11], 0.50f, _planeTextures[5]);
		}
	}
	
  int discount;
  if (d40) discount = 40;
  else discount = 50;
	// The subtitle receives the whole-number percentage, 40 or 50, not the fraction.
	_subtitle.text  = string.Format(Localization.Get("RouletteDiscountTitle2"), discount);
}


private void BoughtPack()
{
  if (EventBoughtPack != null)
  {
		EventBoughtPack();
  }
}

public void BackPressed()
{
  // Ignored while the popup is already open, so handlers are not subscribed twice.
  if (_screenController.GetScreen<InfoPopupScreen>().IsActive()) return;

  InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
  // Pressing the popup button keeps the player on the offer. Cancel leaves the screen. Each path
  // unsubscribes both handlers.
  popup.EventButtonPressed += BackOffer;
  popup.EventCancelPressed += ExitAnyway;
  popup.Setup(Localization.Get("PopupTitleWarning"), Localization.Get("PopupQuitOneTimeOffer"),
	        InfoPopupScreen.PopupButtonLeave, InfoPopupScreen.PopupButtonStay);
  popup.Show();
}

public void ExitAnyway()
{
InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
popup.EventButtonPressed -= BackOffer;
popup.EventCancelPressed -= ExitAnyway;
Exit();
}

private void BackOffer()
{
InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();
popup.EventButtonPressed -= BackOffer;
popup.EventCancelPressed -= ExitAnyway;
}

private void Exit()
{
_screenController.ShowScreen<MissionSelectController>();
}



}
