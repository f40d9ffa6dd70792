using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission select controller.
/// </summary>
public class MissionSelectController : UIScreen
{
	/// <summary>
	/// The list item.
	/// </summary>
	[SerializeField]
	private GameObject _listItem = null;

	/// <summary>
	/// The coming soon list item.
	/// </summary>
	[SerializeField]
	private GameObject _ComingSoonlistItem;

	/// <summary>
	/// The list anchor.
	/// </summary>
	[SerializeField]
	private UIScrollView _listAnchor = null;

	[SerializeField]
	private CrossPromoScreen _crossPromoScreen = null;
	private TopBarController _topbar;

	/// <summary>
	/// Started flag.
	/// </summary>
	private bool _started;

	/// <summary>
	/// The regions to transform.
	/// </summary>
	private Dictionary<RegionData, Transform> _regions;

	private bool _canDisplaySpecialPack;
	
	private DateTime _specialPackInitialTime;
	
	private DateTime _specialPackEndTime;

	/// <summary>
	/// The scroll disabled flag.
	/// </summary>
	private bool _scrollDisabled;

	public static readonly string StarterPackDisplayedSaveKey = "StarterPackDisplayed";
	public static readonly string RouletteDisplayedSaveKey1 = "Roulette1Displayed";
	public static readonly string RouletteDisplayedSaveKey2 = "Roulette2Displayed";

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		_topbar = GameObject.FindObjectOfType<TopBarController>();
		CheckRegionUnlocked();

		TipSystemManager.Enabled = true;

    	Invoke("ShowAppRate", 1f);
		BuildList();
		_listAnchor.GetComponent<UICenterOnChild>().onFinished += ScrollFinished;
    	Invoke("AutoScroll", 0.1f);
		App.SavedObjectives = null;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		this.GetComponentInParent<ScreenController>().ShowScreen<MissionSelectController>();
		MusicContainer.PlayMusic();

		// need to wait until now to activate this, so it knows its intended starting position, i.e right coordinate.
		_listAnchor.enabled = true;
	}
	
	/// <summary>
	/// Raises the freeflight selected event.
	/// </summary>
	/// <param name="freeflightMission">Freeflight mission.</param>
	public void OnFreeflightSelected(MissionData freeflightMission)
	{
		if (freeflightMission.Region.IsUnlocked && App.User.TotalStars() >= freeflightMission.Region.FreeFlight.StarsNeeded)
		{
			App.User.Regions.Selected = freeflightMission.Region;
			App.User.Regions.SelectedLevel = freeflightMission;
			
			App.GotoAirplaneSelect();
		}
	}

	#region build list

	/// <summary>
	/// Builds the list.
	/// </summary>
	private void BuildList()
	{
		_regions = new Dictionary<RegionData, Transform>();
		_listAnchor.enabled = false;
		float pos = 0;
		BuildHorizontalList(App.User.Regions, ref pos);

		_listAnchor.horizontalScrollBar.numberOfSteps = _regions.Count + (_ComingSoonlistItem != null ? 1 : 0);
	}

	/// <summary>
	/// Scrolls to the given region of the list.
	/// </summary>
	/// <returns><c>true</c>, if scrolling started, <c>false</c> otherwise.</returns>
	/// <param name="region">Region.</param>
	/// <param name="instant">Whether or not this should be instant (or 1f second rate)</param>
	private bool ScrollToRegion(RegionData region, bool instant =false)
	{
		Transform button;
		if (_regions.TryGetValue(region, out button))
		{
			if (instant)
			{
				Vector3 buttonPos = button.localPosition;
				buttonPos.x = -buttonPos.x * button.localScale.x;
				buttonPos.y = 0;
				buttonPos.z = 0;
				_listAnchor.MoveRelative(buttonPos);

				_listAnchor.GetComponent<UICenterOnChild>().CenterOn(button);
			}
			else
			{
				_listAnchor.GetComponent<UICenterOnChild>().CenterOn(button);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called when the scroll is finished.
	/// </summary>
	private void ScrollFinished()
	{
		RegionData centeredRegion = App.User.Regions.Top;
		bool newRegion =  PlayerPrefs.GetInt("regionUnlocked" + centeredRegion.Number, 0) == 0;

		if (App.User.Regions.Top.Number == 0)
		{
			TipSystemManager.ShowTip("StartMission");
			if(App.User.Regions.Top.Levels.GetCompletedCount() >= 3) TipSystemManager.ShowTip("FirstSpecialMission");
		}
		if(App.User.Regions[1][1].IsCompleted) TipSystemManager.GetTip("LandMission").TipDone();
		if (App.User.Regions.Top.Number == 1 && !TipSystemManager.IsTipDone("LandMission"))
		{
			ScrollActive(false);
			TipSystemManager.ShowTip("LandMission", newRegion ? 2.5f : 0.2f);
		}

		// if we are scrolling to a new unlocked region, give visual feedback
		if (centeredRegion.Number > 0 && centeredRegion.IsUnlocked && newRegion)
		{
			PlayerPrefs.SetInt("regionUnlocked" + centeredRegion.Number, 1);
			Transform unlockedRegion;
			if (_regions.TryGetValue(centeredRegion, out unlockedRegion))
			{
				unlockedRegion.GetComponent<MissionButtonsListItem>().ShowUnlockFeedback();
			}
		}
	}

	#endregion

	/// <summary>
	/// Next region.
	/// </summary>
	public void Next()
	{
		ScrollRegion(true);
	}

	/// <summary>
	/// Previous region.
	/// </summary>
	public void Previous()
	{
		ScrollRegion(false);
	}

	/// <summary>
	/// Scrolls to the left or right one region.
	/// </summary>
	/// <param name="next">If set to <c>true</c> next.</param>
	private void ScrollRegion(bool next)
	{
		if (_scrollDisabled)
		{
			return;
		}

		UICenterOnChild centerOnComp = _listAnchor.GetComponent<UICenterOnChild>();
		MissionButtonsListItem[] regionButtons = _listAnchor.GetComponentsInChildren<MissionButtonsListItem>();

		for (int i = 0 ; i < regionButtons.Length ; ++i)
		{
			// find current one, then scroll to the next items on the list
			if (regionButtons[i].gameObject == centerOnComp.centeredObject)
			{
				if (next)
				{
					if (i < regionButtons.Length - 1)
					{
						centerOnComp.CenterOn(regionButtons[i + 1].transform);
					}
				}
				else if (i > 0)
				{
					centerOnComp.CenterOn(regionButtons[i - 1].transform);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Sets whether the scroll is active.
	/// </summary>
	/// <param name="active">If set to <c>true</c> the scroll view can be scrolled.</param>
	private void ScrollActive(bool active)
	{
		_scrollDisabled = !active;
		_listAnchor.enabled = active;
	}

	/// <summary>
	/// Checks whether the user has unlocked any new islands.
	/// </summary>
	private void CheckRegionUnlocked()
	{
		int stars = App.User.TotalStars();
		bool changed = false;
		foreach (RegionData region in App.User.Regions)
		{
			// unlock by reaching certain level?
			if (region.LevelRequiredToUnlock != null)
			{
				if (!region.IsUnlocked)
				{
					if (region.LevelRequiredToUnlock.IsCompleted)
					{
						region.Unlock();
						changed = true;
					}
				}
			}
			// unlock by stars?
			else if (stars >= region.StarsNeeded && !region.IsUnlocked)
			{
				region.Unlock();
				changed = true;
			}
		}

		if (changed)
		{
			App.SaveGame();
		}
	}

///////////////////////////////////////////
// Event handlers
///////////////////////////////////////////

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	private void OnDisable()
	{
		if(_topbar != null)
		{
			_topbar.UnregisterBack(TopBarBackPressed);
			_topbar.EventMoreCoinsPressed -= MoreCoinsPressed;
			_topbar.UnregisterLottery(ShowLottery);
			_topbar.UnregisterSpecialPack(ShowStarterPackScreen);
		}
	}
	
	/// <summary>
	/// Auto scrolls to mission.
	/// </summary>
	private void AutoScroll()
	{
		if (App.InitialRegion != null)
		{
			if(!ScrollToRegion(App.InitialRegion, true))
				ScrollToRegion(App.User.Regions.Top, true);
		}
		else
		{
			ScrollToRegion(App.User.Regions.Top, true);
		}
	}

	/// <summary>
	/// Tops the bar back pressed.
	/// </summary>
	private void TopBarBackPressed()
	{
		var screenController = this.GetComponentInParent<ScreenController>();
		if (screenController.GetScreen<InfoPopupScreen>().IsActive())
		{
			return;
		}
		
		var missionBriefingController = screenController.GetScreen<MissionBriefingController>();
		if (missionBriefingController != null && missionBriefingController.IsActive())
		{
			return;
		}

		var lotteryScreen = screenController.GetScreen<LotteryScreen>();
		if (lotteryScreen != null && lotteryScreen.IsActive())
		{
			return;
		}

		if (gameObject.activeInHierarchy)
		{
			App.GotoHome();
		}
	}

	/// <summary>
	/// Raises the more coins pressed event.
	/// </summary>
	private void MoreCoinsPressed()
	{
		StoreBoxScreen storeScreen = this.GetComponentInParent<ScreenController>().GetScreen<StoreBoxScreen>();
		if (!storeScreen.IsActive())
		{
			this.GetComponentInParent<ScreenController>().ShowScreen<StoreBoxScreen>();
			storeScreen.ShowCoins();
		}
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable()
	{
		_topbar.RegisterBack(TopBarBackPressed);
		_topbar.EventMoreCoinsPressed += MoreCoinsPressed;
		_topbar.RegisterLottery(ShowLottery);
		SetupSpecialPack();
		
		// Increase lottery tickets
		if (AppDateTime.Validated)
		{
			DateTime now= AppDateTime.UtcNow;
			DateTime next = App.User.LotteryRewardDate;
			if (now >= next)
			{
				App.User.LotteryTickets++;
				next = now.AddDays(1);
				App.User.LotteryRewardDate = next;
				App.SaveGame();
			}
		}
	}

///////////////////////////////////////////
// List item creation methods
///////////////////////////////////////////
	
	/// <summary>
	/// Builds the horizontal list.
	/// </summary>
	/// <param name="items">Items.</param>
	/// <param name="pos">Pos.</param>
	private void BuildHorizontalList(User.RegionList items, ref float pos)
	{
		foreach (var region in items)
		{
			if (!region.Hidden)
			{
				// add item to list and buttons to dictionary
				var buttonCollection = InstantiateListItem(ref pos, _listItem, _listAnchor.transform);
				var listItem = buttonCollection.GetComponent<MissionButtonsListItem>();
				listItem.Setup(region);
				listItem.EventFreeFlightSelected += OnFreeflightSelected;
				_regions.Add(region, buttonCollection.transform);

				// add the starting tip to the card thingy
				if (region.Number == 0)
				{
					GameObject tip;
					tip = ((ObjectEnablerTip)TipSystemManager.GetTip("StartMission")).TipObject;
					tip.transform.parent = buttonCollection.transform;
					tip.transform.localPosition = Vector3.zero;
					
					tip = ((ObjectEnablerTip)TipSystemManager.GetTip("FirstSpecialMission")).TipObject;
					tip.transform.parent = buttonCollection.transform;
					tip.transform.localPosition = new Vector3(269,-230, 0);
				}
				
				if(region.Number == 1)
				{
					GameObject tip;
					tip = ((ObjectEnablerTip)TipSystemManager.GetTip("LandMission")).TipObject;
					tip.transform.parent = buttonCollection.transform;
					tip.transform.localPosition = Vector3.zero;
				}
			}
		}

		if (_ComingSoonlistItem != null)
		{
			InstantiateListItem(ref pos, _ComingSoonlistItem, _listAnchor.transform);
		}
	}
	
	/// <summary>
	/// Instantiates the list item to the desired transform position.
	/// </summary>
	/// <returns>The list item.</returns>
	/// <param name="pos">Pos.</param>
	/// <param name="item">Item.</param>
	/// <param name="parent">Parent.</param>
	GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent)
	{
		GameObject newItem = Instantiate(item) as GameObject;
		newItem.SetActive(true);
		newItem.transform.parent = parent;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		float size;
		size = newItem.collider2D.bounds.size.x * newItem.transform.localScale.x;
		newItem.transform.Translate(new Vector3(pos ,0,0));
		pos += size;
		return newItem;
	}

	/// <summary>
	/// Shows an app rate popup, an offer or an interstitial ad.
	/// </summary>
	void ShowAppRate()
	{
      	int level = 10 * App.User.Regions.Top.Number + App.User.Regions.Top.Levels.Top.Number;
		var screenController = this.GetComponentInParent<ScreenController>();
		if (screenController.GetScreen<LotteryScreen>().IsActive())
		{
			// Lottery activated! Don't try to show anything
			return;
		}
		
		if (!AppRater.AskForRating(level, App.User.TotalStars())
	    	&& !AutoShowCrossPromo() 
	    	&& !AutoShowStarterPack() && !AutoShowRoulette() && !AutoShowOneTimeOffer())
		{
			if(!App.ShowAds)
			{
				App.ShowAds = true;
				return;
			}
			App.Ads.ShowInterstitial("MissionSelect");
		}
	}

	public bool AutoShowCrossPromo()
	{
		if (AppRater.AskedForRating && _crossPromoScreen.Setup())
		{
			_crossPromoScreen.Show();
			return true;
		}
		return false;
	}

	public bool AutoShowRoulette()
	{
		if (!this.GetComponentInParent<ScreenController>().GetScreen<DiscountStoreScreen>().PlanesAvailable())
		{
			return false;
		}
		if (App.User.Regions.Top.Number > 0)
		{
			int count = PlayerPrefs.GetInt("RouletteCount", 0);
			int interval = App.RouletteManager.RouletteCount;
			if(count > interval)
			{
				PlayerPrefs.SetInt("RouletteCount", 0);
				Invoke("ShowRouletteScreen", 0f);
				return true;
			}
		}
		return false;
	}
	
	public bool AutoShowOneTimeOffer()
	{
		if (App.User.Regions.Top.Number > 0)
		{
			int count = PlayerPrefs.GetInt("OneTimeOfferCount", 0);
			int interval = App.OneTimeOfferManager.OneTimeOfferCount;
			if(count > interval && this.GetComponentInParent<ScreenController>().GetScreen<OneTimeOfferScreen>().FindOffer())
			{
				PlayerPrefs.SetInt("OneTimeOfferCount", 0);
				Invoke("ShowOntTimeOfferScreen", 0f);
				return true;
			}
		}
		return false;
	}

	private bool AutoShowStarterPack()
	{
		bool isDisplayed = PlayerPrefs.GetInt(MissionSelectController.StarterPackDisplayedSaveKey, 0) == 1;
		if (App.User.Regions.Top.Number > 0 && !isDisplayed)
		{
			PlayerPrefs.SetInt(MissionSelectController.StarterPackDisplayedSaveKey, 1);
			Invoke("ShowStarterPackScreen", 1.5f);
			return true;
		}
		return false;
	}
	
	private void ShowOntTimeOfferScreen()
	{
		var lotteryScreen = this.GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();
		if (lotteryScreen.IsActive())
		{
			lotteryScreen.EventLotteryClosed += ShowOntTimeOfferScreen;
			return;
		}
		if (this.GetComponentInParent<ScreenController>().GetScreen<OneTimeOfferScreen>().FindOffer())
		{
			this.GetComponentInParent<ScreenController>().ShowScreen<OneTimeOfferScreen>();
		}
		lotteryScreen.EventLotteryClosed -= ShowOntTimeOfferScreen;
	}
	
	private void ShowRouletteScreen()
	{
		var lotteryScreen = this.GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();
		if (lotteryScreen.IsActive())
		{
			lotteryScreen.EventLotteryClosed += ShowRouletteScreen;
			return;
		}
		if (this.GetComponentInParent<ScreenController>().GetScreen<DiscountStoreScreen>().PlanesAvailable())
		{
			this.GetComponentInParent<ScreenController>().ShowScreen<RouletteScreen>();
		}
		lotteryScreen.EventLotteryClosed -= ShowRouletteScreen;
	}
	
	private void ShowStarterPackScreen()
	{
		var lotteryScreen = this.GetComponentInParent<ScreenController>().GetScreen<LotteryScreen>();
		if (lotteryScreen.IsActive())
		{
			lotteryScreen.EventLotteryClosed += ShowStarterPackScreen;
			return;
		}
		var starterPack = this.GetComponentInParent<ScreenController>().GetScreen<StarterPackScreen>();
		starterPack.Show();
		starterPack.EventBoughtPack -= SpecialPackBought;
		starterPack.EventBoughtPack += SpecialPackBought;
		lotteryScreen.EventLotteryClosed -= ShowStarterPackScreen;
	}
	
	private void ShowLottery()
	{
		var screenController = this.GetComponentInParent<ScreenController>();
		var lotteryScreen = screenController.GetScreen<LotteryScreen>();
		lotteryScreen.Show();
	}

	private void SetupSpecialPack()
	{
		_canDisplaySpecialPack = App.User.Regions.Top.Number > 0 && PlayerPrefs.GetInt(Notifications.SpecialPackBoughtSaveKey, 0) == 0;
		if (_canDisplaySpecialPack)
		{
			// The first time the special pack has to be displayed, we save it's initial startup date
			if (!PlayerPrefs.HasKey(Notifications.FirstDisplayDateTimeSaveKey))
			{
				PlayerPrefs.SetString(Notifications.FirstDisplayDateTimeSaveKey, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
				PlayerPrefs.Save();
			}
			// Get the special pack end time
			var initialTimeString = PlayerPrefs.GetString(Notifications.FirstDisplayDateTimeSaveKey, string.Empty);
			var initialTime = DateTime.Parse(initialTimeString);
			_specialPackEndTime = initialTime.AddHours(Notifications.SpecialPackDurationHours);
			_topbar.RegisterSpecialPack(ShowStarterPackScreen);
		}
	}

	private void SpecialPackBought()
	{
		_canDisplaySpecialPack = false;
		_topbar.ShowSpecialPack(false);
		PlayerPrefs.SetInt(Notifications.SpecialPackBoughtSaveKey, 1);
		PlayerPrefs.Save();
	}
	
	private bool SpecialPackElapsedTime(out TimeSpan timeSpan)
	{
		timeSpan = TimeSpan.Zero;
		if (DateTime.Now <= _specialPackEndTime)
		{
			timeSpan = _specialPackEndTime - DateTime.Now;
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (_canDisplaySpecialPack)
		{
			TimeSpan timeSpan;
			bool displayElapsedTime = SpecialPackElapsedTime(out timeSpan);
			_topbar.ShowSpecialPack(displayElapsedTime);
			if (displayElapsedTime)
			{
				_topbar.SetSpecialPackRemaningTime(timeSpan);
			}
		}
	}
}
