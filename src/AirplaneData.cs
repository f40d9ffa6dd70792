/*
 * Describes one airplane as an inventory item. It holds flags for landing gear, glider, water and
 * amphibious types, lottery reward and soft-currency purchase, plus a cruise speed range,
 * passenger capacity and a powerup. Three hidden resource names hold the flight, hangar and AI
 * models; the GameObject properties turn each name into a prefab through App.Bundles on every
 * read. IsReady and Request pass bundle availability to App.Bundles, and the danger speeds are
 * derived from the cruise range.
 */
using UnityEngine;

public class AirplaneData : InventoryItemData
{
    public override void OnBeforeSerialize() {}

    [SerializeField]
    bool _fixedLandingGear;
    [SerializeField]
    bool _specificMissionOnly;
    [SerializeField]
    bool _isGlider = false;
    [SerializeField]
    bool _isWater = false;
    [SerializeField]
    bool _isAmphibius = false;
    [SerializeField]
    bool _isLotteryReward = false;
    [SerializeField]
    bool _canBuyWithSoftCurrency = false;

    [SerializeField]
    float _cruiseSpeedStart = 40f;
    [SerializeField]
    float _cruiseSpeedEnd = 100f;
    [SerializeField]
    int _passengersCapacity = 6;

    [SerializeField]
	PowerupData _powerupData;

	[SerializeField]
    [HideInInspector]
    string _airplaneResourceName;
	[SerializeField]
    [HideInInspector]
    string _airplaneHangarResourceName;
	[SerializeField]
    [HideInInspector]
    string _airplaneResourceNameAI;

    /// <summary>
    /// Reports a maximum quantity of one for every airplane.
    /// </summary>
    public override int MaxQuantity
    {
        get { return 1; }
    }

    public string AirplaneResourceName
    {
        get { return _airplaneResourceName; }
    }

    public string AirplaneHangarResourceName
    {
        get { return _airplaneHangarResourceName; }
    }

    public string AirplaneResourceNameAI
    {
        get { return _airplaneResourceNameAI; }
    }

    public bool CanBuyWithSoftCurrency
    {
        get { return _canBuyWithSoftCurrency; }
    }

    /// <summary>
    /// Each read does a fresh FindPrefab lookup by name, so callers that need the prefab often
    /// should keep the result.
    /// </summary>
    public GameObject Airplane
    {
        get { return App.Bundles.FindPrefab(_airplaneResourceName); }
    }

    public GameObject AirplaneHangar
    {
        get { return App.Bundles.FindPrefab(_airplaneHangarResourceName); }
    }

    public GameObject AirplaneAI
    {
        get { return App.Bundles.FindPrefab(_airplaneResourceNameAI); }
    }

    public bool IsReady
    {
        get { return App.Bundles.IsAirplaneReady(this); }
    }

    public void Request()
    {
        App.Bundles.RequestAirplane(this);
    }
    
    public bool FixedLandingGear
    {
        get { return _fixedLandingGear; }
    }
    public bool SpecificMissionOnly
    {
        get { return _specificMissionOnly; }
    }
    public float CruiseSpeedStart
    {
        get { return _cruiseSpeedStart; }
    }
    public float CruiseSpeedEnd
    {
        get { return _cruiseSpeedEnd; }
    }

    public bool LotteryReward
    {
        get { return _isLotteryReward; }
    }

    /// <summary>
    /// Starts one unit above the cruise range, so with the defaults of 40 to 100 it is 101.
    /// </summary>
    public float DangerSpeedStart
    {
        get { return _cruiseSpeedEnd + 1; }
    }

    public float DangerSpeedEnd
    {
        // Spans 30% of the cruise range above DangerSpeedStart; with the defaults that is 101 + 60
        // × 0.3 = 119.
        get { return DangerSpeedStart + (CruiseSpeedEnd - CruiseSpeedStart) * 0.3f; }
    }

    public int PassengersCapacity
    {
        get { return _passengersCapacity; }
    }

    public bool IsGlider
    {
        get { return _isGlider; }
    }

    public bool IsWater
    {
        get { return _isWater; }
    }

    public bool IsAmphibius
    {
        get { return _isAmphibius; }
    }

    /// <summary>
    /// True for airplanes that are water-only or amphibious.
    /// </summary>
    public bool LandOnWater
    {
        get { return IsWater || IsAmphibius; }
    }

    public PowerupData PowerupData
    {
        get { return _powerupData; }
    }

    void OnEnable()
    {

    }

    public bool IsIAP
    {
        get
        {
            // Without a store item or an IAP id it is not an in-app purchase, and the StoreItem
            // reads below need that guard.
            if (StoreItem == null || StoreItem.IapId == null) return false;
            // Counts as IAP only when the item costs no soft currency and has an IAP id, so an
            // item priced in both counts as soft-currency.
            return StoreItem.SoftCurrencyCost == 0 && StoreItem.IapId.HasValue;
        }
    }
}
