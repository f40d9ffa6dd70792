/*
 * Picks up to two unowned airplanes from the store as time-limited offers and saves the choice in
 * PlayerPrefs so it survives restarts. CheckUpdateOffers runs on load and whenever the app
 * resumes: it reads the saved start time, coins and airplane ids. It calls NewOfferSet to pick and
 * save new ones when none exist or the saved ones are at least six hours old. It then resolves the
 * ids to store items, flags them IsOffer and fills OffersList. Candidates come from the
 * least-starred levels of the player's top region and must cost within a configured band of the
 * coins held when the set began.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Offers.
/// Create offers of random airplanes available in the store.
/// Offers are refreshed every 6 hours and priced relative to
/// the amount of coins the player had when they were created.
/// </summary>
public class Offers : MonoBehaviour 
{
    /// <summary>
    /// Offer start time key.
    /// </summary>
    private const string OfferStartTime = "OfferStartTime";

    /// <summary>
    /// Start coins for offers.
    /// </summary>
    private const string OfferStartCoins = "OfferStartCoins";

    /// <summary>
    /// First offer.
    /// </summary>
    private const string Offer1 = "Offer1";

    /// <summary>
    /// Second offer.
    /// </summary>
    private const string Offer2 = "Offer2";

	/// <summary>
	/// String reference to offer 1.
	/// </summary>
	private string _offer1Id = string.Empty;

	/// <summary>
	/// String reference to offer 2.
	/// </summary>
	private string _offer2Id = string.Empty;

    /// <summary>
    /// Possible offers list.
    /// </summary>
    private List<AirplaneStoreItem> _possibleOffersList;

	/// <summary>
	/// Bounds on discounted price minus starting coins; both default to 0, which accepts only
	/// planes priced exactly at the starting coins.
	/// </summary>
	[SerializeField]
    /// <summary>
    /// Maximum delta from offer start price.
    /// </summary>
	private int _maxOfferDelta = 0;

	[SerializeField]
	/// <summary>
	/// Minimum delta from offer start price.
	/// </summary>
	private int _minOfferDelta = 0;

    /// <summary>
    /// Current offers list.
    /// </summary>
    private List<AirplaneStoreItem> _offersList;

    /// <summary>
    /// Amount of coins at start.
    /// </summary>
    private int _coinsAtStart;

    /// <summary>
    /// Time at start.
    /// </summary>
    private DateTime _timeAtStart;

    /// <summary>
    /// Timespan since last update.
    /// </summary>
    private TimeSpan _timeSpan;

    /// <summary>
    /// Gets offers.
    /// </summary>
    public List<AirplaneStoreItem> OffersList
    {
        get { return _offersList; }
    }

    /// <summary>
    /// Checks and updates all offers.
    /// </summary>
    private void CheckUpdateOffers()
    {
		// The constants are PlayerPrefs keys; the underscored fields hold the saved airplane ids.
		string timeString = PlayerPrefs.GetString(OfferStartTime, string.Empty);
		_coinsAtStart = PlayerPrefs.GetInt(OfferStartCoins, 0);
		_offer1Id = PlayerPrefs.GetString(Offer1, string.Empty);
		_offer2Id = PlayerPrefs.GetString(Offer2, string.Empty);

        if(timeString != string.Empty)
		{
			// The time is saved in round-trip format from UtcNow, so RoundtripKind keeps it UTC
			// and the subtraction compares UTC times; a set made seven hours ago gives 7 hours and
			// is replaced.
			_timeAtStart = DateTime.Parse(timeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			_timeSpan = DateTime.UtcNow - _timeAtStart;
		}

        // Only the current offers stay discounted, so a new set is priced from full prices.
        foreach (AirplaneStoreItem oldOffer in _offersList)
            oldOffer.IsOffer = false;

        // Outdated offers, 6 hours have passed.
        if (_timeSpan.TotalHours >= 6 || timeString == string.Empty)
            // Create new offers
            NewOfferSet();

        // Getting items references.
        List<AirplaneStoreItem> items = new List<AirplaneStoreItem>(App.Store.GetItems<AirplaneStoreItem>());

        //Offer 1 looping through oll items to find our item.
        AirplaneStoreItem offer1 = items.Find(x => x.Item.UniqueId == _offer1Id);
		// Rebuilt from scratch on each check, so the list holds only the currently saved offers.
		_offersList.Clear();
		if (offer1 != null)
		{
			_offersList.Add(offer1);
			offer1.IsOffer = true;
		}

        //Offer 2 looping through oll items to find our item.
        AirplaneStoreItem offer2 = items.Find(x => x.Item.UniqueId == _offer2Id);
		if (offer2 != null)
		{
			offer2.IsOffer = true;
			_offersList.Add(offer2);
		}

    }

    /// <summary>
    /// Called when the script is being loaded.
    /// </summary>
    void Awake()
    {
        // The lists are created before the first check, which fills them.
        _offersList = new List<AirplaneStoreItem>();
        _possibleOffersList = new List<AirplaneStoreItem>();

        CheckUpdateOffers();
    }

    /// <summary>
    /// Called when the application is paused or unpaused.
    /// </summary>
    /// <param name="paused">Paused</param>
    void OnApplicationPause(bool paused)
    {
        // Application is launched.
        if (!paused)
            CheckUpdateOffers();
    }

    /// <summary>
    /// Setting up new offers.
    /// </summary>
    private void NewOfferSet()
    {
		// reset start set.
		_coinsAtStart = App.User.SoftCurrency;
        // Reset before saving so the six-hour window and the price band both start now.
        _timeAtStart = DateTime.UtcNow;
		_offer1Id = string.Empty;
		_offer2Id = string.Empty;
		
		// save prefs
        PlayerPrefs.SetInt(OfferStartCoins, _coinsAtStart);
        PlayerPrefs.SetString(OfferStartTime, _timeAtStart.ToString("o", CultureInfo.InvariantCulture));

        // Add possible offers to a list.
		_possibleOffersList.Clear();
		CreateOffers();

		// Saved after CreateOffers has run; if no candidate qualifies, the empty ids are what gets
		// stored.
		PlayerPrefs.SetString(Offer1, _offer1Id);
		PlayerPrefs.SetString(Offer2, _offer2Id);
    }

    private void CreateOffers()
    {
        RegionData topRegion = App.User.Regions.Top;

        // Looping levels
        for (int l = 0; l < topRegion.Levels.Count; l++)
        {
			// Only levels with at most one star are considered, and each is read as a MissionData
			// to get its airplanes.
			if (topRegion.Levels[l].NumberOfStars <= 1)
			{
				MissionData mission = (MissionData)topRegion.Levels[l];
				for (int i = 0; i < mission.MissionAirplanes.Length; i += 1)
				{
					// Skips airplanes already collected as candidates from another level.
					if (_possibleOffersList.Find(x => x.Item.UniqueId == mission.MissionAirplanes[i].UniqueId) == null)
					{
						List<AirplaneStoreItem> items = new List<AirplaneStoreItem>(App.Store.GetItems<AirplaneStoreItem>());
						AirplaneStoreItem offer = items.Find(x => x.Item.UniqueId == mission.MissionAirplanes[i].UniqueId);
						// find airplane in store.
						if (offer != null)
						{
							// Reject if we already own airplane.
							if (App.User.Inventory[(AirplaneData)offer.Item].Amount > 0)
								continue;

							// Truncated discounted price: cost 1200 with discount 0.25 gives 900;
							// with 700 coins at the start the delta is 200, accepted if it lies
							// between _minOfferDelta and _maxOfferDelta inclusive.
							int tempOfferPrice = (int)(offer.SoftCurrencyCost * (1f - offer.SoftCurrencyDiscount));
							int tempDelta = tempOfferPrice - _coinsAtStart;
							if (tempDelta >= _minOfferDelta && tempDelta <= _maxOfferDelta)
								_possibleOffersList.Add(offer);
						}
					}
				}
			}
        }

        // No offers available.
        if (_possibleOffersList.Count < 1)
            return;

        // Indices 0 to Count - 1; the int overload of Random.Range excludes its maximum, so every
        // index can be picked, and removing the first choice keeps the second offer distinct.
        List<int> offerIndices = new List<int>();
        for (int i = 0; i < _possibleOffersList.Count; i++)
        {
            offerIndices.Add(i);
        }

        // Pick first offer.
        int offer1Index = offerIndices[UnityEngine.Random.Range(0, offerIndices.Count)];
        _offer1Id = _possibleOffersList[offer1Index].Item.UniqueId;

        // Only a single offer, no reason to pick a second one.
        if (_possibleOffersList.Count < 2)
            return;

        // Prevent offering the first offer again, that would be pointless.
        offerIndices.Remove(offer1Index);

        // Pick a second offer.
        int offer2Index = offerIndices[UnityEngine.Random.Range(0, offerIndices.Count)];
        _offer2Id = _possibleOffersList[offer2Index].Item.UniqueId;
    }
}
