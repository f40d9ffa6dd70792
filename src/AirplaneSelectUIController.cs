/*
 * Runs the hangar screen where the player picks an airplane for the selected mission. Start orders
 * the airplane list, builds the scrolling row of AirplaneButton items and spawns a first model.
 * Each button press then goes through SpawnAirplane, which either instantiates the hangar model at
 * once or requests its bundle and waits for InstantiatePlane. SetupBuyButton chooses which, if
 * any, of the equip, buy, lottery-prize or specific-missions buttons shows for _selected, and
 * RefreshItems reruns it after purchases. LateUpdate sweeps the list back and forth until a press
 * stops it, and equipping saves the choice and starts the level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

public class AirplaneSelectUIController : UIScreen
{
	[SerializeField] private HangarCamera _hangarCamera = null;
	[SerializeField] private Transform _spawnPoint = null;
	[SerializeField] private BuyButton _buyButton;
	[SerializeField] private GameObject _equipButton;
	[SerializeField] private GameObject _equippedButton;
	[SerializeField] private GameObject _specificMissionsButton;
	[SerializeField] private GameObject _lotteryPrizeButton;
	[SerializeField] private GameObject _infoWindow;
	[SerializeField] private UIProgressBar _maxSpeedBar;
	[SerializeField] private UIProgressBar _handlingBar;
	[SerializeField] private UIProgressBar _weightBar;
	[SerializeField] private UILabel _seatsLabel;
	[SerializeField] private GameObject _listItem;
	[SerializeField] UIScrollView _listAnchor;
	[SerializeField] private GameObject _requiredLabel;
	[SerializeField] private ParticleSystem _buyParticle;
	[SerializeField] private AirplaneDownloadStatus _airplaneDownloadStatus;

	/// <summary>
	/// Airplane currently shown; equip, buy, the bundle callback and RefreshItems all act on it.
	/// </summary>
	private AirplaneData _selected;
	/// <summary>
	/// Spawned hangar model; SpawnAirplane destroys it before showing another airplane.
	/// </summary>
	private GameObject _instance;
	private MissionData _mission;
	/// <summary>
	/// First mission airplane; its list button is set up with the recommended flag.
	/// </summary>
	private AirplaneData _recommended;

	private TopBarController _topbar;
	private ScreenController _screenController;
	
	/// <summary>
	/// While on, _autoScrollTime runs from 0 to 1 between _autoScrollInitial and _autoScrollTarget,
	/// and the two ends swap each time it reaches 1.
	/// </summary>
	private bool _autoScroll;
	private float _autoScrollTime;
	private float _autoScrollTarget;
	private float _autoScrollInitial;
	/// <summary>
	/// A missing value reads as 1, so auto-scroll is on until DisableAutoScroll stores 0.
	/// </summary>
	public static readonly string StartAutoScrollSaveKey = "StartAutoScrollSaveKey";

	private void Awake()
	{
		// These lookups and subscriptions run before Start, which relies on _screenController.
		_topbar = FindObjectOfType<TopBarController>();
		_topbar.RegisterBack(TopBarBackPressed);
		_topbar.EventMoreCoinsPressed += MoreCoinsPressed;
		_screenController = FindObjectOfType<ScreenController>();
		_buyButton.EventButtonPressed += BuyAirplane;
	}

	void Start()
	{
		_screenController.ShowScreen<AirplaneSelectUIController>();

		float pos = 0f;

		// The explicit cast throws if the selected level is not a MissionData.
		_mission = (MissionData)App.User.Regions.Selected.SelectedLevel;
		if(_mission.MissionAirplanes.Count() > 0)
		{
			_recommended = _mission.MissionAirplanes[0];
		}

		List<AirplaneData> airplanes;
		
		// Free missions list every inventory airplane; required missions list only the mission's
		// own airplanes.
		if(!_mission.AirplanesRequired)
		{ 
			airplanes = new List<AirplaneData>(App.User.Inventory.GetItemsData<AirplaneData>());
		}
		else
		{
			airplanes = new List<AirplaneData>(_mission.MissionAirplanes);
		}

		//Creates a cascade of sortings for the airplanes
		int airplaneListGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst);
		// Test groups 2 and 3 put IAP airplanes first; every other group puts non-IAP airplanes
		// first.
		bool showIapsFirst = (airplaneListGroup == 2 || airplaneListGroup == 3);

		//1st sorting: mission airplanes first
		foreach (var missionAirplane in _mission.MissionAirplanes)
		{
			// When no match exists, Remove gets null and changes nothing, but the mission airplane
			// is still inserted.
			airplanes.Remove(airplanes.Find(x => x.UniqueId == missionAirplane.UniqueId));
			airplanes.Insert(0, missionAirplane);
		}
		
		// The second pass runs only for required missions; the airplanes it moves land before the
		// rest, again reversed.
		if(_mission.AirplanesRequired)
		{
			if(showIapsFirst)
			{ //Put IAPs in front of non-IAPs
				foreach (var missionAirplane in _mission.MissionAirplanes)
				{
					if(missionAirplane.IsIAP)
					{
						airplanes.Remove(airplanes.Find(x => x.UniqueId == missionAirplane.UniqueId));
						airplanes.Insert(0, missionAirplane);
					}
				}
			}
			else
			{ //Put non-IAPs in front of IAPs
				foreach (var missionAirplane in _mission.MissionAirplanes)
				{
					if(!missionAirplane.IsIAP)
					{
						airplanes.Remove(airplanes.Find(x => x.UniqueId == missionAirplane.UniqueId));
						airplanes.Insert(0, missionAirplane);
					}
				}
			}
		}

		// The player's current airplane goes ahead of everything the earlier passes placed.
		var selected = airplanes.Find(x => x.UniqueId == App.User.SelectedAirplane.UniqueId);
		if(selected)
		{
			airplanes.Remove(selected);
			airplanes.Insert(0, selected);
		}

		BuildHorizontalList(airplanes, ref pos);
		
		// Resetting and zeroing the bar shows the start of the list; a list that fits has no
		// scrolling to reset.
		_listAnchor.ResetPosition();
		if(_listAnchor.shouldMoveHorizontally)
		{
			_listAnchor.horizontalScrollBar.value = 0;
		}

		_requiredLabel.SetActive(_mission.AirplanesRequired);

		// Starts on the first owned mission airplane; if none is owned, index stays 0, the front
		// of the sorted list.
		int index = 0;
		foreach (AirplaneData airplaneData in _mission.MissionAirplanes)
		{
			if (App.User.Inventory[airplaneData].Amount > 0)
			{
				index = airplanes.IndexOf(airplaneData);
				break;
			}
		}

		SpawnAirplane(airplanes[index]);

		// Buying a plane pack in the store box refreshes owned states and buttons here.
		_screenController.GetScreen<StoreBoxScreen>().EventBoughtPlanePack += RefreshItems;

		MusicContainer.PlayMusic();

		StartAutoScroll();
	}

	private void OnDestroy()
	{
		// During shutdown App may already be gone, so it is checked before unsubscribing.
		if (Framework.Singleton<App>.IsValid)
			App.Bundles.EventFinishedRequest -= InstantiatePlane;
	}

	/// <summary>
	/// An open info or coins popup swallows the back press; an open store box is closed first; only
	/// then does the screen leave.
	/// </summary>
	private void TopBarBackPressed()
	{
		var infoPopup = _screenController.GetScreen<InfoPopupScreen>();
		if (infoPopup.IsActive())
		{
			return;
		}
		
		var coinsPopup = _screenController.GetScreen<CoinsPopUp>();
		if (coinsPopup.IsActive())
		{
			return;
		}
		
		var offerBox = _screenController.GetScreen<StoreBoxScreen>(); 
		if (offerBox.IsActive())
		{
			_screenController.Back();
			return;
		}

		// A hidden region goes back to mode select without passing a region.
		if (App.User.Regions.Selected.Hidden)
		{
			App.GotoModeSelect(null);
			return;
		}

		App.GotoModeSelect(App.User.Regions.Selected);
	}
	
	private void MoreCoinsPressed()
	{
		var offerBox = _screenController.GetScreen<StoreBoxScreen>();
		// Skipping when already open avoids pushing the store box twice.
		if (!offerBox.IsActive())
		{
			_screenController.ShowScreen<StoreBoxScreen>();
			offerBox.ShowCoins();
		}
	}

	private void SpawnAirplane(AirplaneData airplane)
	{
		Destroy(_instance);
		_selected = airplane;
		// Cleared here and set again only on the download path, so the status shows only an
		// airplane still waiting.
		_airplaneDownloadStatus.SelectedAirplane = null;
		
		HighlightSelected();
		SetupBuyButton(airplane);

		// Dropping the handler first keeps at most one subscription and stops a late bundle for
		// the previous airplane from spawning.
		App.Bundles.EventFinishedRequest -= InstantiatePlane;
		if(airplane.IsReady)
		{
			_instance =
				Instantiate(airplane.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;

			HangarAirplane hAirplane = _instance.GetComponent<HangarAirplane>();
			_hangarCamera.DistanceMax = hAirplane.CameraDistanceMax;
			_hangarCamera.DistanceMin = hAirplane.CameraDistanceMin;

			_maxSpeedBar.value = hAirplane.MaxSpeed;
			_handlingBar.value = hAirplane.Handling;
			_weightBar.value = hAirplane.Weight;

			_seatsLabel.text = airplane.PassengersCapacity.ToString();
			
			_infoWindow.SetActive(true);
		}
		else
		{
			_infoWindow.SetActive(false);
			// Not loaded yet: the stats window hides and InstantiatePlane builds the model once
			// the bundle request finishes.
			airplane.Request();
			_airplaneDownloadStatus.SelectedAirplane = airplane;
			App.Bundles.EventFinishedRequest += InstantiatePlane;
		}
	}

	/// <summary>
	/// Exact names match. Names that differ only by the trimmed tokens match unless one is exactly
	/// the other's trimmed form, e.g. "PlaneIap" vs "Plane_1" gives true, but "PlaneIap" vs "Plane"
	/// gives false.
	/// </summary>
	private bool DoBundleNamesMatch(string bundle1, string bundle2)
	{
		if(bundle1 == bundle2)
		{
			return true;
		}

		string sel = TrimString(bundle2);
		string pac = TrimString(bundle1);
	
		if(pac == bundle2 || sel == bundle1)
		{
			return false;
		}
		
		return TrimString(bundle1) == TrimString(bundle2);
	}

	/// <summary>
	/// Removes every occurrence, even inside longer tokens, e.g. "Jet_12" becomes "Jet2".
	/// </summary>
	private string TrimString(string s)
	{
		s = s.Replace("Iap", string.Empty);
		s = s.Replace("_1", string.Empty);

		return s;
	}
	
	/// <summary>
	/// Bundle-finished handler; it ignores bundles for other airplanes and airplanes not yet ready,
	/// so it stays subscribed until the selected one arrives.
	/// </summary>
	private void InstantiatePlane(string bundleName)
	{
		if(!DoBundleNamesMatch(bundleName, _selected.name))
		{
			Debug.Log("[BundleTest] Bundle names did not match: " + bundleName + " and " + _selected.name);
			return;
		}
		if(!_selected.IsReady)
		{
			Debug.Log("[BundleTest] Bundle received is not ready");
			return;
		}
		Debug.Log("[BundleTest] Instantiating bundle: " + bundleName);

		SetupBuyButton(_selected);
		// Unsubscribing before instantiating means one finished request yields one model.
		App.Bundles.EventFinishedRequest -= InstantiatePlane;
		_instance = Instantiate(_selected.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
		
		HangarAirplane hangarAirplane = _instance.GetComponent<HangarAirplane>();
		_hangarCamera.DistanceMax = hangarAirplane.CameraDistanceMax;
		_hangarCamera.DistanceMin = hangarAirplane.CameraDistanceMin;

		_maxSpeedBar.value = hangarAirplane.MaxSpeed;
		_handlingBar.value = hangarAirplane.Handling;
		_weightBar.value = hangarAirplane.Weight;

		_seatsLabel.text = ""+_selected.PassengersCapacity;

		_infoWindow.SetActive(true);
	}

	private void SetupBuyButton(AirplaneData airplane)
	{
		// An airplane is restricted here when it only flies its specific missions in a free
		// mission, or when its type is unsupported by this mission.
		bool specificMissionsOnly = _mission.AirplanesRequired == false && airplane.SpecificMissionOnly;
		bool glidersMission =
			(!_mission.SupportsGlider && airplane.IsGlider) ||
			(!_mission.SupportsSeaAirplanes && airplane.IsWater) ||
			(!_mission.SupportsAmphibiusAirplanes && airplane.IsAmphibius); 
		
		// An airplane still downloading shows no action button.
		if (!airplane.IsReady)
		{
			_specificMissionsButton.SetActive(false);
			
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(false);
		}
		else if (specificMissionsOnly || glidersMission)
		{
			_specificMissionsButton.SetActive(true);
			_equippedButton.SetActive(false);
			_equipButton.SetActive(false);
			_buyButton.gameObject.SetActive(false);
			_lotteryPrizeButton.SetActive(false);

			// Only a type mismatch updates the label; a specific-missions-only airplane keeps the
			// label's existing text.
			if(!glidersMission)
			{
				return;
			}

			// Names the first region whose entry r[4] supports this airplane's type; the loop
			// stops at the first such region.
			foreach(RegionData r in App.User.Regions)
			{
				MissionData m = r[4] as MissionData;
				if((airplane.IsGlider && m.SupportsGlider) || (airplane.IsWater && m.SupportsSeaAirplanes) || (airplane.IsAmphibius && m.SupportsAmphibiusAirplanes))
				{
					UILabel label = _specificMissionsButton.GetComponentInChildren<UILabel>();
					if(label != null)
					{
						label.text = string.Format(Localization.Get("AirplaneSelectUnlocksOn"), r.Title);
					}
					
					break;
				}
			}
		}
		else
		{
			// Owned airplanes get only the equip button.
			if(App.User.Inventory[airplane].Amount > 0)
			{
				_specificMissionsButton.SetActive(false);
				
				_equippedButton.SetActive(false);
				_equipButton.SetActive(true);
				_buyButton.gameObject.SetActive(false);
				_lotteryPrizeButton.SetActive(false);
			}
			else
			{
				// Lottery-only airplanes show the prize button when AMenu.hide_something_ctr is
				// set.
				if(airplane.LotteryReward && !airplane.CanBuyWithSoftCurrency && AMenu.hide_something_ctr)
				{
					_specificMissionsButton.SetActive(false);
					
					_equippedButton.SetActive(false);
					_equipButton.SetActive(false);
					_buyButton.gameObject.SetActive(false);
					_lotteryPrizeButton.SetActive(true);

					return;
				}

				_specificMissionsButton.SetActive(false);

				_equippedButton.SetActive(false);
				_equipButton.SetActive(false);
				_buyButton.gameObject.SetActive(true);
				
				var storeItem = airplane.StoreItem;
				_buyButton.Setup(storeItem);
				_lotteryPrizeButton.SetActive(false);
			}
		}
	}

	public void EquipAirplane()
	{
		EquipAndPlay(_selected);
	}

	public void BuyAirplane()
	{
		// The callback can run after this screen is destroyed; Unity's overloaded == makes a
		// destroyed component equal null.
		App.Store.Buy(_selected.StoreItem, (result) =>
		{
			// Check if this object is still valid
			if (this == null)
			{
				return;
			}

			// Both failures only resync buttons with the current inventory.
			if (result == Store.BuyResult.FailedIap || result == Store.BuyResult.FailedCantBuyApply)
			{
				RefreshItems();
				return;
			}

			switch (result)
			{
				case Store.BuyResult.FailedNotEnoughCurrency:
				{
					if(AMenu.hide_something_ctr)
					{
						CoinsPopUp coinspopup = _screenController.GetScreen<CoinsPopUp>();

						coinspopup.Show();
						coinspopup.EventCancelled += DeclinedCoinsOffer;
					
						RefreshItems();
					}
					// This dialog opens whether or not the coins popup was shown above.
					AMenu.mInstance.showIAPDialog("金币不足,您可以通过玩自由飞行模式或再次执行任务来赚取金币，也可以20元解锁所有飞机。");
					break;
				}

				//Bought, just now.
				case Store.BuyResult.Succeeded:
				{
					_buyParticle.Play();
					RefreshItems();
					Analytics.PurchaseItem(_selected.StoreItem);

					// Only coin purchases log a currency change, as the negative coin cost.
					if (_selected.StoreItem.IapId == null)
					{
						Analytics.CurrencyVariation("Airplane", _selected.StoreItem, -(_selected.StoreItem).SoftCurrencyCost);
					}
					
					break;
				}
			}
		});
	}

	/// <summary>
	/// Unsubscribing keeps one handler per coins-popup show; Invoke looks the tip method up by its
	/// string name.
	/// </summary>
	private void DeclinedCoinsOffer()
	{
		_screenController.GetScreen<CoinsPopUp>().EventCancelled -= DeclinedCoinsOffer;
		Invoke("NoCoinstTip", 0.3f);
	}

	private void NoCoinsRegisters()
	{
		InfoPopupScreen info = _screenController.GetScreen<InfoPopupScreen>();
		info.EventButtonPressed -= MoreCoinsPressed;
		info.EventCancelPressed -= NoCoinsRegisters;
		Invoke("NoCoinstTip", 0.3f);
	}

	/// <summary>
	/// PlayerPrefs keeps the count across sessions, so the tip appears at most twice in total.
	/// </summary>
	private void NoCoinstTip()
	{
		int amountwarns = PlayerPrefs.GetInt("NoCoinsTipCount", 0);
		if(amountwarns < 2)
		{
			PlayerPrefs.SetInt("NoCoinsTipCount",amountwarns+1);
			PlayerPrefs.Save();

			InfoPopupScreen infoPopUp = _screenController.GetScreen<InfoPopupScreen>();
			infoPopUp.Setup(Localization.Get("PopupTitleInfo"), Localization.Get("PopupEarnCoins"), InfoPopupScreen.PopupButtonGotIt);
			infoPopUp.Show();
		}
		
	}

	private void OnAirplaneSelected(AirplaneData airplane)
	{
		SpawnAirplane(airplane);
	}

	private void OnPress()
	{
		// A press stops this sweep, and stops future ones once the player is past the first
		// region.
		StopAutoScroll();
		DisableAutoScroll();
	}
	
	private void LateUpdate()
	{
		if (_autoScroll)
		{
			// Lerp clamps the fraction, so the bar stays in 0..1.
			_listAnchor.horizontalScrollBar.value = Mathf.Lerp(_autoScrollInitial, _autoScrollTarget, _autoScrollTime);
		
			// If DeltaTime adds up to 1 per second, one sweep takes 100 seconds.
			_autoScrollTime += GameTime.DeltaTime * 0.01f;
		
			if (_autoScrollTime >= 1){
				_autoScrollTime = 0;
			
				float temp = _autoScrollInitial;
				_autoScrollInitial = _autoScrollTarget;
				_autoScrollTarget = temp;
			}
		}
	}
	
	public void StartAutoScroll()
	{
		// Starts only while the saved flag is on and the list is wider than its view.
		if (PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1 && _listAnchor.shouldMoveHorizontally)
		{
			_autoScrollTime = 0f;
			_autoScrollInitial = 0f;
			_autoScrollTarget = 1f;
		
			_autoScroll = true;
		}
	}

	public void StopAutoScroll()
	{
		_autoScroll = false;
	}

	public void DisableAutoScroll()
	{
		if (PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1)
		{
			//To be false, the user needs pass at least a mission.
			if (App.User.Regions.Top.Number > 0)
			{
				PlayerPrefs.SetInt(StartAutoScrollSaveKey, 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	
	private void BuildHorizontalList(IEnumerable<AirplaneData> items, ref float pos)
	{
		foreach (AirplaneData airplane in items)
		{
			// With saved objectives present, water airplanes get no button.
			if (App.SavedObjectives == null || airplane.IsWater == false)
			{
				var listButton = InstantiateListItem(ref pos, _listItem, _listAnchor.transform);
				var airplaneButton = listButton.GetComponent<AirplaneButton>();
				
				if (airplane == _recommended)
				{
					airplaneButton.Setup(airplane, true);
				}
				else
				{
					airplaneButton.Setup(airplane, false);
				}

				// Selection uses +=, but EventPress is assigned, replacing any earlier press
				// handler.
				airplaneButton.EventAirplaneSelected += OnAirplaneSelected;
				airplaneButton.EventPress = OnPress;
			}
		}
	}

	private GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent)
	{
		var instance = Instantiate(item) as GameObject;
		instance.SetActive(true);
		instance.transform.parent = parent;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localScale = Vector3.one;
		
		// Scale was just set to one, so this is the collider's world width.
		float width = instance.collider2D.bounds.size.x*instance.transform.localScale.x;
		// Each item is shifted by the sum of earlier widths, e.g. widths of 200 put items at 0,
		// 200 and 400.
		instance.transform.Translate(new Vector3(pos, 0, 0));
		pos += width;

		return instance;
	}
	
	public void RefreshItems()
	{
		foreach (var s in _listAnchor.GetComponentsInChildren<AirplaneButton>())
		{
			s.Refresh();
		}
		
		// Buttons refresh first, then the action button for _selected follows the new inventory.
		SetupBuyButton(_selected);
	}
	
	private void HighlightSelected()
	{
		foreach (var s in _listAnchor.GetComponentsInChildren<AirplaneButton>())
		{
			s.SetSelected(_selected);
		}
	}

	/// <summary>
	/// The choice is saved before the level starts.
	/// </summary>
	private void EquipAndPlay(AirplaneData airplane)
	{
		MusicContainer.StopMusic();
		App.User.SelectedAirplane = airplane;
		App.SaveGame();
		App.PlayLevel(App.User.Regions.SelectedLevel);
	}
}
