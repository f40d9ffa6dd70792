using UnityEngine;

/// <summary>
/// Mode select controller.
/// </summary>
public class ModeSelectController : UIScreen 
{
	[SerializeField]
	private MissionData _freeflightMission = null;

	/// <summary>
	/// The pilot licence label.
	/// </summary>
	[SerializeField]
	private UILabel _pilotLicence = null;

	/// <summary>
	/// The collected loons label.
	/// </summary>
	[SerializeField]
	private UILabel _collectedBallons = null;

	/// <summary>
	/// The locked group.
	/// </summary>
	[SerializeField]
	private GameObject _lockedGroup = null;
	
	/// <summary>
	/// The stars needed label.
	/// </summary>
	[SerializeField]
	private UILabel _starsNeededlabel = null;

	/// <summary>
	/// The topbar.
	/// </summary>
	private TopBarController _topbar;

	public static readonly string ModeFirstTime = "ModeFirstTime";

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		_topbar = GameObject.FindObjectOfType<TopBarController>();

		TipSystemManager.Enabled = true;
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		_topbar.RegisterBack(TopBarBackPressed);
		_topbar.EventMoreCoinsPressed += MoreCoinsPressed;

		// Top region title
		_pilotLicence.text = "Pilot Licence: [dca500]" + App.User.Regions.Top.Title + "[-]";

		// Total amount of loons (coins)
		_collectedBallons.text = "Collected balloons: [dca500]" + App.User.TotalLoons + "[-]";
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		_topbar.UnregisterBack(TopBarBackPressed);
		_topbar.EventMoreCoinsPressed -= MoreCoinsPressed;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		this.GetComponentInParent<ScreenController>().ShowScreen<ModeSelectController>();

		TipSystemManager.ShowTip("StartRegion");
		if (App.InitialRegion != null)
		{
			OnMissionsSelected();
		}

		// Freeflight block setup
		_lockedGroup.SetActive(!_freeflightMission.Region.IsUnlocked);
		_starsNeededlabel.text = _freeflightMission.Region.StarsNeeded.ToString();

		// Music
		MusicContainer.PlayMusic();
	}

	/// <summary>
	/// Raises the missions selected event.
	/// </summary>
	public void OnMissionsSelected()
	{
		this.GetComponentInParent<ScreenController>().ShowScreen<MissionSelectController>();

		PlayerPrefs.SetInt(ModeFirstTime, 1);
		TipSystemManager.Hide("StartRegion", 0);
	}

	/// <summary>
	/// Raises the freeflight selected event.
	/// </summary>
	public void OnFreeflightSelected()
	{
		if(_freeflightMission.Region.IsUnlocked)
		{
			App.User.Regions.Selected = _freeflightMission.Region;
			App.User.Regions.SelectedLevel = _freeflightMission;
			
			App.GotoAirplaneSelect();
		}
	}

	/// <summary>
	/// Tops the bar back pressed.
	/// </summary>
	private void TopBarBackPressed()
	{
		if(gameObject.activeInHierarchy)
		{
			App.GotoHome();
		}
		else
		{
			GetComponentInParent<ScreenController>().Back();
		}
	}
	
	/// <summary>
	/// Raises the more coins pressed event.
	/// </summary>
	private void MoreCoinsPressed()
	{
		StoreBoxScreen storeScreen = this.GetComponentInParent<ScreenController>().GetScreen<StoreBoxScreen>();
		if(!storeScreen.IsActive())
		{
			this.GetComponentInParent<ScreenController>().ShowScreen<StoreBoxScreen>();
			storeScreen.ShowCoins();
		}
	}
}
