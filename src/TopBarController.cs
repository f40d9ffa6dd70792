/*
 * A top bar that shows stars, coins, level, XP and a lottery ticket badge, refreshed by
 * UpdateValues on every user currency, XP or ticket event. Screens attach handlers for the back,
 * special pack and lottery buttons through the Register and Unregister methods. Each button kind
 * keeps a count of registrations that decides when its button is hidden.
 */
using UnityEngine;
using System;

public class TopBarController : MonoBehaviour
{

	#region Inspector Variables

	[SerializeField] private UILabel _starsLabel				= null;
	[SerializeField] private UILabel _coinsLabel				= null;
	[SerializeField] private GameObject _coinsParent			= null;
	[SerializeField] private GameObject _back 					= null;

	[SerializeField] private GameObject _specialPackGroup		= null;
	[SerializeField] private UILabel _specialPackTimeLabel		= null;

	[SerializeField] private GameObject _xpLevel				= null;
	[SerializeField] private UILabel _levelLabel 				= null;
	[SerializeField] private UIProgressBar _xpBar 				= null;
	[SerializeField] private UITexture _levelBadge 				= null;
	[SerializeField] private UILabel _levelRank 				= null;

    [SerializeField] private GameObject _lotteryButton          = null;
    [SerializeField] private GameObject _lotteryNotifier        = null;
    [SerializeField] private UILabel _lotteryNotifierLabel      = null;




    #endregion

    #region Events

    public Action EventSpecialPackPressed						= null;
	public Action EventBackPressed								= null;
	public Action EventMoreCoinsPressed							= null;
    public Action EventLotteryButtonPressed                     = null;

   
    #endregion

    #region Private Variables

    /// <summary>
    /// Registration counts; the matching button is hidden when a count returns to zero.
    /// </summary>
    private int _backRegiters									= 0;
	private int _specialPackRegiters							= 0;
    private int _lotteryRegisters                               = 0;
	#endregion
	
	#region Unity Methods

	private void Awake()
	{
		UpdateValues();

		// These subscriptions are removed again in OnDestroy.
		App.User.EventSoftCurrencyChanged += SoftCurrencyChanged;
		App.User.EventXPChanged += XpChanged;
        App.User.EventLotteryTickesChanged += LotteryTicketsChanged;

        // The object is found by name across the scene, and SetActive throws if it is missing.
        GameObject BgBtnAdd = GameObject.Find("BgBtnAdd");
        BgBtnAdd.SetActive(false);

        if (AMenu.hide_something_ctr)
        {
            GameObject adCoinsWidget = GameObject.Find("WidgetAdCoins");
            adCoinsWidget.SetActive(false);
        }

    }

    private void OnDestroy()
	{
		// App.User may already be gone during teardown.
		if (App.User != null)
		{
			App.User.EventSoftCurrencyChanged -= SoftCurrencyChanged;
			App.User.EventXPChanged -= XpChanged;
            App.User.EventLotteryTickesChanged -= LotteryTicketsChanged;
        }
	}

	private void SoftCurrencyChanged(int total, int added)
	{
		UpdateValues();
	}
	
	private void XpChanged(int total, int added)
	{
		UpdateValues();
	}

    private void LotteryTicketsChanged(int total)
    {
        UpdateValues();
    }

    #endregion

    #region Private Methods
    
    private void UpdateValues()
	{
		_starsLabel.text						= App.User.TotalStars().ToString();
		
		// N0 groups thousands without decimals, e.g. 12345 becomes "12,345" under an English
		// culture.
		_coinsLabel.text 						= string.Format("{0:N0}", App.User.SoftCurrency);

		_levelLabel.text 						=  Localization.Get("LevelUpPopUpLevelLabel") + " " + App.User.Level.ToString();
		_xpBar.value 							=  App.User.XpProgress();
		_levelRank.text							= App.User.Rank;
		_levelBadge.mainTexture					= App.User.SmallBadge;

        if(App.User.LotteryTickets > 0)
        {
            // The badge shows one digit, e.g. 12 tickets display as "9".
            int tickets = Mathf.Clamp(App.User.LotteryTickets,0,9);
            _lotteryNotifierLabel.text = "" + tickets;

            _lotteryNotifier.SetActive(true);
        }
        else
        {
            _lotteryNotifier.SetActive(false);
        }
    }

    public void  LotteryButtonPressed()
    {
        if (EventLotteryButtonPressed != null)
            EventLotteryButtonPressed();
    }
	
	public void BackPressed()
	{
		if (EventBackPressed != null)
			EventBackPressed();
	}
	
	public void SpecialPackPressed()
	{
		if (EventSpecialPackPressed != null)
			EventSpecialPackPressed();
	}

	public void MoreCoinsPressed()
	{
        
        if (EventMoreCoinsPressed != null)
			EventMoreCoinsPressed();
	}

	#endregion

	#region Public Methods
	
	public void SetSpecialPackRemaningTime(TimeSpan timeSpan)
	{
		// More than two days shows "N days". Otherwise the total hours are not wrapped, e.g. 2
		// days 3:04:05 is 183845 s and shows "51:04:05".
		if (timeSpan.Days > 2)
		{
			_specialPackTimeLabel.text		= timeSpan.Days + " days";
		}
		else
		{	
			float totalSeconds				= (float)timeSpan.TotalSeconds;
			
			_specialPackTimeLabel.text		= string.Format("{0:00}:{1:00}:{2:00}", Mathf.FloorToInt(totalSeconds / 3600),  // Hours
			                                  										(Mathf.FloorToInt(totalSeconds / 60) % 60),	// Minutes
			                                  										Mathf.FloorToInt(totalSeconds % 60));						// Seconds
		}
	}

	public void ShowSpecialPack(bool visible)
	{
        // The second call overrides the first, so the group ends inactive and the free-coins
        // widget ends hidden whatever visible is.
        _specialPackGroup.SetActive(visible);
        _specialPackGroup.SetActive(false);
        WidgetFreeCoins freeCoin = FindObjectOfType<WidgetFreeCoins>();
        if (freeCoin != null)
        {
            freeCoin.Visible = !visible;
            freeCoin.Visible = false;
        }
	}

	public void RegisterSpecialPack(Action method)
	{
		_specialPackRegiters++;
		this.EventSpecialPackPressed 		+= method;
		ShowSpecialPack(true);
	}

	public void UnregisterSpecialPack(Action method)
	{
		// Unregister calls beyond the count are ignored.
		if (_specialPackRegiters > 0)
		{
			_specialPackRegiters--;
			this.EventSpecialPackPressed 	-= method;

			if  (_specialPackRegiters == 0)
			{
				ShowSpecialPack(false);
			}
		}
	}

    public void RegisterLottery(Action method)
    {
        _lotteryRegisters++;
        this.EventLotteryButtonPressed += method;


        // Any of these conditions hides the button and stores gotAtleastOneTicket, so later
        // registrations hide it even with no tickets.
        if (App.User.LotteryTickets > 0 || PlayerPrefs.GetInt("gotAtleastOneTicket")==1 || PlayerPrefs.GetInt("AppRaterAskedForRating") != 0)
        {
            PlayerPrefs.SetInt("gotAtleastOneTicket", 1);
            _lotteryButton.SetActive(false);
        }
        
    }

    public void UnregisterLottery(Action method)
    {
        if (_lotteryRegisters > 0)
        {
            _lotteryRegisters--;
            this.EventLotteryButtonPressed -= method;

            if (_lotteryRegisters == 0)
            {
               _lotteryButton.SetActive(false);
            }
        }
    }
    public bool IsBackRegistered()
    {
        return (_backRegiters > 0);
    }
	public void RegisterBack(Action method)
	{
		_backRegiters++;
		this.EventBackPressed 				+= method;

		_back.SetActive(true);

    }

	public void UnregisterBack(Action method)
	{
        // The count is not floored at zero, so an unmatched call makes it negative. The back
        // button then stays shown until the count climbs back to exactly zero.
        _backRegiters--;
		this.EventBackPressed 				-= method;
		
		if  (_backRegiters == 0)
			_back.SetActive(false);
    }
	
	public void ShowCoins(bool show)
	{
		_coinsParent.SetActive(show);
	}

	#endregion

}
