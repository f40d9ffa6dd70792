/*
 * Keeps a player's progression state on top of a serialized ProfileData: currency, XP and level,
 * lottery tickets, prize and reward date, flight statistics, power-up unlocks and the selected
 * airplane. ProfileData also supplies the regions, the inventory and the per-level table that
 * drives level, badge, rank and reward lookups. The setters for currency, XP, tickets and flight
 * time raise change events. The XP setter also detects level-ups and pays the new level's ticket
 * and gold rewards. Save writes each field under a SaveTag key. Load restores only the tags that
 * are present, holds an _isLoading flag so restored XP does not pay level-up rewards, then
 * upgrades old saves through ApplySaveCompatibility1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;

#pragma warning disable 219,1591

namespace User
{
    public class Profile : ISaveable
    {
        /// <summary>
        /// Serializable source data: regions, inventory data, the per-level table that LevelFromXP
        /// reads in ascending Xp order, and two lottery reward lists that Profile exposes
        /// unchanged.
        /// </summary>
        [Serializable]
        public class ProfileData
        {
            [SerializeField] List<RegionData> _regionsData;
            [SerializeField] Inventory.InventoryData _inventoryData;
            [SerializeField] List<UserLevelData> _userLevelsData;
            [SerializeField] List<LotteryRewardData> _lotteryRewardsData;
            [SerializeField] List<LotteryRewardData> _lotteryRewardsOrder;

            public List<RegionData>             Regions         { get { return _regionsData; } }
            public Inventory.InventoryData      Inventory       { get { return _inventoryData; } }
            public List<UserLevelData>          UserLevelsData  { get { return _userLevelsData; } }
            public List<LotteryRewardData>      LotteryRewardsData  { get { return _lotteryRewardsData; } }
            public List<LotteryRewardData>      LotteryRewardsOrder  { get { return _lotteryRewardsOrder; } }
        }

        /// <summary>
        /// Kept after construction because the level lookups, the lottery lists and the airplane
        /// lookup in Load read it directly.
        /// </summary>
        ProfileData     _data;
        RegionList      _regions;
        Inventory       _inventory;
        bool            _started;
        AirplaneData    _selectedAirplane;
        int             _softCurrency;
        int             _totalLoons;
        float           _totalFlightTime;
        bool            _controlTypeArcade;
        bool            _buyer;
        /// <summary>
        /// Save-format upgrade marker. New profiles start at MaxCompatility, so no upgrade runs for
        /// them; loaded saves without the tag are set to 0.
        /// </summary>
        int             _compatibilityVersion;
        bool            _videoRewardAvailable;
        bool            _hasCompletedMission;
        bool            _unlockedSmokePowerUp;
        bool            _unlockedWaterPowerUp;
        bool            _unlockedFlaresPowerUp;
        bool            _unlockedDropPowerUp;

        public enum PowerupType
        {
            SMOKE,
            WATER,
            FLARES,
            DROP
        };


        public Profile(ProfileData data)
        {
            _data       = data;
            _regions    = new RegionList(_data.Regions);
            _inventory  = new Inventory(_data.Inventory);

            // Defaults to the first airplane in the inventory data. LINQ First throws if there is
            // none.
            _selectedAirplane   = _inventory.GetItemsData<AirplaneData>().First();

            _controlTypeArcade  = true;
            _buyer              = false;

            _compatibilityVersion = MaxCompatility;
            
            _videoRewardAvailable = false;
            _hasCompletedMission = false;

            // Each server time update gives SetRewardDate a chance to schedule the first lottery
            // reward.
            App.RemoteConfig.ServerDateTimeUpdated += SetRewardDate;
        }

        /// <summary>
        /// Handlers receive the new value and the signed change; setting 150 over 100 passes (150,
        /// 50).
        /// </summary>
        public event Action<int,int> EventSoftCurrencyChanged;
        public event Action<int, int> EventXPChanged;
        public event Action<int>     EventLevelUP;
        public event Action<int>     EventLotteryTickesChanged;
        public event Action<float,float> EventFlightTimeChanged;

        /// <summary>
        /// Maps the enum to its flag; values outside the four members fall through and return
        /// false.
        /// </summary>
        public bool HasUnlockedPowerup( PowerupType type )
        {
            bool unlocked = false;
            switch( type )
            {
                case PowerupType.SMOKE:  unlocked = _unlockedSmokePowerUp; break;
                case PowerupType.WATER:  unlocked = _unlockedWaterPowerUp; break;
                case PowerupType.FLARES: unlocked = _unlockedFlaresPowerUp; break;
                case PowerupType.DROP:   unlocked = _unlockedDropPowerUp; break;
            }
            return unlocked;
        }

        /// <summary>
        /// Values outside the four enum members change nothing.
        /// </summary>
        public void SetUnlockedPowerup( PowerupType type, bool unlocked )
        {
            switch( type )
            {
                case PowerupType.SMOKE:  _unlockedSmokePowerUp = unlocked; break;
                case PowerupType.WATER:  _unlockedWaterPowerUp = unlocked; break;
                case PowerupType.FLARES: _unlockedFlaresPowerUp = unlocked; break;
                case PowerupType.DROP:   _unlockedDropPowerUp = unlocked; break;
            }
        }

        // SOME SHARED PROPERTIES -----------------------------------------------
        public List<LotteryRewardData> LotteryRewardsData
        {
            get { return _data.LotteryRewardsData; }
        }

        public List<LotteryRewardData> LotteryRewardsOrder
        {
            get { return _data.LotteryRewardsOrder; }
        }

        public RegionList Regions { get { return _regions; } }

        /// <summary>
        /// MinValue means no reward date is scheduled yet; SetRewardDate acts only while it holds.
        /// </summary>
        DateTime _lotteryRewardDate = DateTime.MinValue;
        public DateTime LotteryRewardDate
        {
            get { return _lotteryRewardDate; }
            set { _lotteryRewardDate = value; }
        }

        public bool VideoRewardAvailable
        {
            get { return _videoRewardAvailable; }
            set { _videoRewardAvailable = value; }
        }


        public bool HasCompletedMission
        {
            get { return _hasCompletedMission; }
            set { _hasCompletedMission = value; }
        }
        
        /// <summary>
        /// Schedules the first reward one day after the validated UTC time. It never moves a date
        /// that is already set, including one restored by Load.
        /// </summary>
        void SetRewardDate()
        {
            if( LotteryRewardDate == DateTime.MinValue && AppDateTime.Validated )
            {
                DateTime now = AppDateTime.UtcNow;
                DateTime tomorrow = now.AddDays(1);

                LotteryRewardDate = tomorrow;
            }
        }

        public int SoftCurrency
        {
            get { return _softCurrency; }
            set
            {
                // Signed change; spending gives a negative difference.
                int difference = value - _softCurrency;
                _softCurrency = value;
                if( EventSoftCurrencyChanged != null  )
                    EventSoftCurrencyChanged(_softCurrency,difference);
            }
        }

        int _lotteryTickets;
        public int LotteryTickets
        {
            get { return _lotteryTickets; }
            set
            {
                _lotteryTickets = value;
                if (EventLotteryTickesChanged != null)
                    EventLotteryTickesChanged(_lotteryTickets);
            }
        }

        int _xp;
        public int XP
        {
            get { return _xp; }
            set
            {
                int difference = value - _xp;
                _xp = value;
                if( EventXPChanged != null  )
                    EventXPChanged(_xp,difference);
            
                // Level only ever rises here, because lowering XP keeps the stored Level. It jumps
                // straight to the computed level, so skipping several levels fires one
                // EventLevelUP and pays one reward.
                int level = LevelFromXP( _xp );
                // _isLoading stops restored XP from counting as a new level-up; Load sets Level
                // from its own tag afterward.
                if( level > Level && !_isLoading )
                {
                    Level = level;
                    // Stays true until cleared through the LeveledUp property.
                    LeveledUp = true;
                    if (EventLevelUP != null)
                        EventLevelUP(Level);

                    // Rewards are read after Level changes, so they come from the new level's
                    // entry; going from level 2 to 3 pays table index 2.
                    LotteryTickets += LotteryTicketsReward;
                    SoftCurrency += GoldReward;
                }
            }
        }


        int _currentLotteryPrize;
        public int CurrentLotteryPrize
        {
            get { return _currentLotteryPrize; }
            set
            {
                _currentLotteryPrize = value;
            }
        }

        bool _leveledUp;
        public bool LeveledUp
        {
            get { return _leveledUp; }
            set { _leveledUp = value; }
        }

        /// <summary>
        /// Entry 0 is always level 1; each later entry whose Xp is at most xp adds a level,
        /// stopping at the first larger one. With thresholds 0, 100, 250: xp 120 gives 2, xp 300
        /// gives 3. A table of zero or one entry returns 1.
        /// </summary>
        public int LevelFromXP( int xp  )
        {
            int level = 1;
            for( int i = 1; i<_data.UserLevelsData.Count(); i++ )
            {
                if( _data.UserLevelsData[i].Xp>xp )
                    break;
    
                level ++;
            }

            return level;
        }

        public Texture2D SmallBadgeForXP( int xp )
        {
            int level = LevelFromXP(xp);
            // The clamp keeps levels beyond the table on its last entry; the table must hold at
            // least one entry.
            int index = Mathf.Clamp( level - 1 , 0 , _data.UserLevelsData.Count() - 1);

            return _data.UserLevelsData[index].SmallBadge;
        }

		/// <summary>
		/// Returns the raw rank text from the table, without the Localization step that the Rank
		/// property applies.
		/// </summary>
		public string RankForXP( int xp )
        {
            int level = LevelFromXP(xp);
            int index = Mathf.Clamp( level - 1, 0, _data.UserLevelsData.Count() - 1);

            return _data.UserLevelsData[index].Rank;
        }

		/// <summary>
		/// Huge current big badge according to current level, not xp
		/// </summary>
		/// <value>The big badge.</value>
		public Texture2D BigBadge
        {
            get
            {
                int index = Mathf.Clamp( Level - 1, 0, _data.UserLevelsData.Count() - 1);

                return _data.UserLevelsData[index].BigBadge;
            }
        }

        /// <summary>
        /// Huge previous big badge according to current level, not xp
        /// </summary>
        /// <value>The big badge.</value>
        public Texture2D PreviousBigBadge
        {
            get
            {
                // Level - 2 picks the entry before the current level; at level 1 the clamp falls
                // back to entry 0, the same as BigBadge.
                int index = Mathf.Clamp( Level - 2, 0, _data.UserLevelsData.Count() - 1);

                return _data.UserLevelsData[index].BigBadge;
            }
        }


        public Texture2D SmallBadge
        {
            get
            {
                int index = Mathf.Clamp( Level - 1, 0, _data.UserLevelsData.Count() - 1);

                return _data.UserLevelsData[index].SmallBadge;
            }
        }
        
        public string Rank
		{
			get
			{
				int index = Mathf.Clamp( Level - 1, 0, _data.UserLevelsData.Count() - 1);

				// The table holds a localization key, which is translated here.
				return Localization.Get(_data.UserLevelsData[index].Rank);
			}
		}
        
        /// <summary>
        /// Read by the XP setter after Level rises, so it reflects the level just reached.
        /// </summary>
        public int GoldReward
        {
            get
            {
                int index = Mathf.Clamp( Level - 1, 0, _data.UserLevelsData.Count() - 1);

                return _data.UserLevelsData[index].GoldReward;
            }
        }

        public int LotteryTicketsReward
        {
            get
            {
                int index = Mathf.Clamp( Level - 1, 0, _data.UserLevelsData.Count() - 1);

                return _data.UserLevelsData[index].LotteryTicketsReward;
            }
        }


        /// <summary>
        /// Returns the XP threshold of a level: entry level-1, with levels below 1 mapped to the
        /// first entry and levels past the table to the last. With 0, 100, 250: level 2 gives 100,
        /// level 5 gives 250.
        /// </summary>
        public int LevelXP( int level )
        {
            if (level <= 1)
            {
                return _data.UserLevelsData[0].Xp;
            }
            
            if ( level > _data.UserLevelsData.Count() )
            {
                return _data.UserLevelsData[_data.UserLevelsData.Count()-1].Xp;
            }

            return _data.UserLevelsData[level - 1].Xp;
        }

        public float ProgressForXP( float xp )
        {
            int level = LevelFromXP( (int)xp );

            float currentLevelXP    = LevelXP( level );
            float nextLeveLXP       = LevelXP( level + 1 );

            // At the top level both lookups return the last threshold, so progress stays 1 and
            // avoids a division by zero. With 0, 100, 250 and xp 175: level 2, (175-100)/(250-100)
            // = 0.5.
            float levelProgress = 1;
            if( nextLeveLXP != currentLevelXP )
                levelProgress  = (xp - currentLevelXP) / (nextLeveLXP - currentLevelXP);

            return levelProgress;
        }


        /// <summary>
        /// Same formula as ProgressForXP, but it uses the stored Level instead of recomputing it
        /// from XP.
        /// </summary>
        public float XpProgress()
        {
            float currentLevelXP    = LevelXP( Level );
            float nextLeveLXP       = LevelXP( Level + 1 );

            float levelProgress = 1;
            if( nextLeveLXP != currentLevelXP )
                levelProgress  = (XP - currentLevelXP) / (nextLeveLXP - currentLevelXP);

            return levelProgress;
        }

        int _userLevel = 1;
        public int Level
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }

        public int TotalLoons
        {
            get { return _totalLoons; }
            set { _totalLoons = value; }
        }

        public float TotalFlightTime
        {
            get { return _totalFlightTime; }
            set
            { 
                float difference = value - _totalFlightTime;
                _totalFlightTime = value;
                if( EventFlightTimeChanged != null  )
                    EventFlightTimeChanged(_totalFlightTime,difference);
            }
        }
        
        public bool ControlTypeArcade
        {
            get { return _controlTypeArcade; }
            set { _controlTypeArcade = value; }
        }

        public bool Buyer
        {
            get { return _buyer; }
            set { _buyer = value; }
        }


        /// <summary>
        /// Walks the regions in list order and yields each region's levels lazily; every
        /// enumeration restarts from the regions.
        /// </summary>
        public IEnumerable<LevelData> AllLevels
        {
            get
            {
                foreach( RegionData regionData in Regions )
                    foreach( LevelData level in regionData  )
                        yield return level;
            }
        }

        /// <summary>
        /// Sums each region's collected stars; with no regions the total is 0.
        /// </summary>
        public int TotalStars()
        {
            int totalStars = 0;
            foreach (RegionData region in Regions)
                totalStars += region.CollectedStars();

            return totalStars;
        }
        
        public Inventory Inventory
        {
            get { return _inventory; }
        }
        
        public AirplaneData SelectedAirplane
        {
            get { return _selectedAirplane; }
            set
            {
                // Assigning the airplane already selected leaves the field untouched; no event is
                // raised.
                if (_selectedAirplane != value)
                {
                    _selectedAirplane = value;
                }
            }
        }


        enum SaveTag
        {
            Regions,
            Inventory,
            SelectedAirplane,
            SoftCurrency,
            TotalLoons,
            TotalFlightTime,
            ControlTypeArcade,
            Buyer,
            CompatibilityVersion,
            XP,
            Level,
            LotteryTickets,
            CurrentLotteryPrize,
            LotteryRewardDate,
            SmokePowerup,
            WaterPowerup,
            FlaresPowerup,
            DropPowerup			
        };

        public SaveValue Save( SaveDocument document )
        {
            SaveObject saveData = new SaveObject();

            saveData[SaveTag.Regions]              = _regions.Save( document );
            saveData[SaveTag.Inventory]            = _inventory.Save( document );
            // Saved as the airplane's UniqueId, or an empty string when none is selected, which
            // Load treats as keeping the default.
            saveData[SaveTag.SelectedAirplane]     = _selectedAirplane != null ? _selectedAirplane.UniqueId : string.Empty;
            saveData[SaveTag.SoftCurrency]         = _softCurrency;
            saveData[SaveTag.TotalLoons]           = _totalLoons;
            saveData[SaveTag.TotalFlightTime]      = _totalFlightTime;
            saveData[SaveTag.ControlTypeArcade]    = _controlTypeArcade;
            saveData[SaveTag.Buyer]                = _buyer;
            saveData[SaveTag.CompatibilityVersion] = _compatibilityVersion;
            saveData[SaveTag.XP]                   = _xp;
            saveData[SaveTag.Level]                = _userLevel;
            saveData[SaveTag.LotteryTickets]       = _lotteryTickets;
            saveData[SaveTag.CurrentLotteryPrize]  = _currentLotteryPrize;
            // Text at whole-second precision, so sub-second parts are dropped. The MinValue
            // placeholder is saved too and parsed back by Load with AdjustToUniversal.
            saveData[SaveTag.LotteryRewardDate]    = _lotteryRewardDate.ToString("yyyy-MM-ddTHH:mm:ssZ");

			saveData[SaveTag.SmokePowerup] = _unlockedSmokePowerUp;
			saveData[SaveTag.WaterPowerup] = _unlockedWaterPowerUp;
			saveData[SaveTag.DropPowerup] = _unlockedDropPowerUp;
			saveData[SaveTag.FlaresPowerup] = _unlockedFlaresPowerUp;

            return saveData;
        }
        
		private bool _isLoading = false;
        public void Load( SaveValue saveValue, SaveDocument document )
        {
            // A value that is not a SaveObject is ignored, leaving the profile as constructed.
            SaveObject saveData = saveValue as SaveObject;
            if( saveData == null )
                return;
			// Set before any property setter runs, so the XP setter skips level-up payouts; it is
			// cleared at the end.
			_isLoading = true;

            // Regions load before ApplySaveCompatibility1 inspects their completion state.
            if( saveData.Has(SaveTag.Regions) )
                _regions.Load( saveData[SaveTag.Regions], document );

            if( saveData.Has(SaveTag.Inventory) )
                _inventory.Load( saveData[SaveTag.Inventory], document );
 

            // The id is looked up in the inventory data; a match that is not AirplaneData becomes
            // null through the as cast.
            string selectedAirplaneGuid = (string)saveData[SaveTag.SelectedAirplane];
            if( !string.IsNullOrEmpty( selectedAirplaneGuid ) )
                _selectedAirplane = _data.Inventory.FindItem(selectedAirplaneGuid) as AirplaneData;

            // Restoring through the properties raises change events whose difference is measured
            // from the constructed value; loading 500 over 0 passes (500, 500).
            if( saveData.Has(SaveTag.SoftCurrency) )
                SoftCurrency = (int)saveData[SaveTag.SoftCurrency];

            if( saveData.Has(SaveTag.XP) )
                XP = (int)saveData[SaveTag.XP];

            // Restored after XP because the XP setter leaves Level unchanged while loading.
            if( saveData.Has(SaveTag.Level) )
                Level = (int)saveData[SaveTag.Level];

            if( saveData.Has(SaveTag.LotteryTickets) )
                LotteryTickets = (int)saveData[SaveTag.LotteryTickets];

            if( saveData.Has(SaveTag.LotteryRewardDate) )
                LotteryRewardDate = DateTime.Parse( (string) saveData[SaveTag.LotteryRewardDate], null, System.Globalization.DateTimeStyles.AdjustToUniversal);

            if (saveData.Has(SaveTag.CurrentLotteryPrize))
                CurrentLotteryPrize = (int)saveData[SaveTag.CurrentLotteryPrize];

            if( saveData.Has(SaveTag.TotalLoons) )
                TotalLoons = (int)saveData[SaveTag.TotalLoons];

            if( saveData.Has(SaveTag.TotalFlightTime) )
                TotalFlightTime = (float)saveData[SaveTag.TotalFlightTime];
        
            if( saveData.Has(SaveTag.ControlTypeArcade) )
                ControlTypeArcade = (bool)saveData[SaveTag.ControlTypeArcade];

            if (saveData.Has(SaveTag.Buyer))
                Buyer = (bool)saveData[SaveTag.Buyer];

			if( saveData.Has(SaveTag.SmokePowerup) )
				_unlockedSmokePowerUp = (bool)saveData[SaveTag.SmokePowerup];

			if( saveData.Has(SaveTag.WaterPowerup) )
				_unlockedWaterPowerUp = (bool)saveData[SaveTag.WaterPowerup];

			if( saveData.Has(SaveTag.DropPowerup) )
				_unlockedDropPowerUp = (bool)saveData[SaveTag.DropPowerup];

			if( saveData.Has(SaveTag.FlaresPowerup) )
				_unlockedFlaresPowerUp = (bool)saveData[SaveTag.FlaresPowerup];

            // A save without this tag counts as version 0, so the upgrade below runs on it.
            if (saveData.Has(SaveTag.CompatibilityVersion))
                _compatibilityVersion = (int)saveData[SaveTag.CompatibilityVersion];
            else
                _compatibilityVersion = 0;

            ApplySaveCompatibility1();

			_isLoading = false;
        }

        /// <summary>
        /// Target save version; loads below it are raised to it by ApplySaveCompatibility1.
        /// </summary>
        static int MaxCompatility = 1;

        /// <summary>
        /// One-time upgrade for version-0 saves. If level 1 of region 0 is complete and level 1 of
        /// region 1 is not, it pays the fixed mission reward through App.User. It then wins region
        /// 1's level with region 0's star results. At least two regions with two levels each are
        /// needed, and region 1's entry must be MissionData.
        /// </summary>
        void ApplySaveCompatibility1()
        {
            if( _compatibilityVersion < 1 )
            {
                _compatibilityVersion = 1;

                if( _regions[0][1].IsCompleted && !_regions[1][1].IsCompleted )
                {
                    MissionData currentMission = _regions[1][1] as MissionData;
                    int reward = currentMission.FixedReward;
                    if( _regions[0][1].Star1IsCompleted )
                        reward += currentMission.ApplyRewardForStar(0);
                    if( _regions[0][1].Star2IsCompleted )
                        reward += currentMission.ApplyRewardForStar(1);
                    if( _regions[0][1].Star3IsCompleted )
                        reward += currentMission.ApplyRewardForStar(2);

                    App.User.SoftCurrency += currentMission.FixedReward;
                    
                    _regions[1][1].Win( _regions[0][1].Star1IsCompleted, _regions[0][1].Star2IsCompleted, _regions[0][1].Star3IsCompleted );
                }
            }
        }

		/// <summary>
		/// Unlocks every region and, where one is set, the level each region requires to unlock.
		/// </summary>
		public void UnlockAllRegions()
		{
			foreach( RegionData region in _regions )
			{
				region.Unlock();
				if( region.LevelRequiredToUnlock != null )
					region.LevelRequiredToUnlock.Unlock();
			}
		}

		public void UnlockAllAirplanes()
		{
			// The airplane list is copied first, so the sequence is fully read before Add changes
			// the inventory; CanAdd filters out airplanes the inventory refuses.
			List<AirplaneData> allAirplanesInGame = new List<AirplaneData>(_inventory.GetItemsData<AirplaneData>());
			foreach( AirplaneData data in allAirplanesInGame )
				if( _inventory.CanAdd(data) )
					_inventory.Add(data);
		}
    }
}
