/*
 * Holds one region's inspector settings as a Unity ScriptableObject and, at runtime, wraps its
 * serialized levels in a LevelList that gives each level its number and owning region. OnEnable
 * builds that list and relays its level events through the region's own events. OnDisable drops
 * the list, the runtime unlock flag and every subscriber, so the list exists only while the asset
 * is enabled. Unlock state and level progress are saved and loaded as SaveObject values keyed by
 * private SaveTag enums. Star counts, enumeration, lookup and selection are handed to the
 * LevelList.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using Framework;

public class RegionData : ScriptableObject, ISerializationCallbackReceiver, IEnumerable<LevelData> {

    /// <summary>
    /// Keys for the region's save object: Unlocked holds the unlock flag and Levels holds the
    /// nested LevelList save.
    /// </summary>
    private enum SaveTag {
        Unlocked,
        Levels
    }

    [SerializeField] bool _hidden;
    [SerializeField] string _title;
    [SerializeField] bool _startUnlocked;
    [SerializeField] int _starsNeeded;
    /// <summary>
    /// Read-only in the inspector; RegionList uses this id both as the save key and to look regions
    /// up.
    /// </summary>
    [ReadOnly, SerializeField] string _uniqueId;
    [SerializeField] LevelData _requiredToUnlock;    
    [SerializeField] List<LevelData> _levelsData;
    [SerializeField] FreeFlightConfig _freeflightConfig;
    [ReadOnly, SerializeField] string _imagePath;

    public event Action Unlocked;
    public event Action<LevelData> LevelCompleted, LevelWillWin, LevelWon, LevelFailed;
    public event Action<LevelData, LevelData> SelectedLevelChanged;

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    /// <summary>
    /// _title is not shown directly; it is passed through Localization.Get on every read.
    /// </summary>
    public string Title {
        get { return Localization.Get(_title); }
    }

    public string UniqueId {
        get { return _uniqueId; }
    }

    public int StarsNeeded {
        get { return _starsNeeded; }
    }

    public LevelData LevelRequiredToUnlock {
        get { return _requiredToUnlock; }
    }

    public bool Hidden {
        get { return _hidden; }
    }

    /// <summary>
    /// Loads from the Resources path on every read; the cast gives null when nothing loads or the
    /// asset is not a Texture2D.
    /// </summary>
    public Texture2D Image {
        get { return Resources.Load(_imagePath) as Texture2D; }
    }

    public FreeFlightConfig FreeFlight {
        get { return _freeflightConfig; }
    }

	/// <summary>
	/// The owner must assign NumberProvider before Number is read; RegionList sets it to the
	/// region's index, and OnDisable clears it.
	/// </summary>
	public int Number {
		get { return NumberProvider(this); }
	}
	public Converter<RegionData, int> NumberProvider;

    LevelList _levels;
    public LevelList Levels {
        get { return _levels; }
    }

    /// <summary>
    /// Rebuilds the LevelList from the serialized levels each time the asset is enabled and
    /// forwards each list event through the matching region event; the null checks let list events
    /// fire when the region has no listeners.
    /// </summary>
    public virtual void OnEnable() {        
        _levels = new LevelList(this, _levelsData);
        _levels.LevelCompleted += (level) => { if (LevelCompleted != null) LevelCompleted(level); };
        _levels.LevelWillWin += (level) => { if (LevelWillWin != null) LevelWillWin(level); };
        _levels.LevelWon += (level) => { if (LevelWon != null) LevelWon(level); };
        _levels.LevelFailed += (level) => { if (LevelFailed != null) LevelFailed(level); };
        _levels.SelectedChanged += (oldLevel, newLevel) => { if (SelectedLevelChanged != null) SelectedLevelChanged(oldLevel, newLevel); };
    }

    /// <summary>
    /// Positional access goes through LINQ ElementAt over the list.
    /// </summary>
    public LevelData this[int index] {
        get { return _levels.ElementAt(index); }
    }

    bool _isUnlocked;
    /// <summary>
    /// _startUnlocked is an asset setting and _isUnlocked is runtime progress; either one makes the
    /// region count as unlocked.
    /// </summary>
    public bool IsUnlocked {
        get { return _isUnlocked || _startUnlocked; }
    }

    /// <summary>
    /// Unlocked is raised only on the locked-to-unlocked transition, so repeat calls, or calls on a
    /// region that starts unlocked, raise nothing.
    /// </summary>
    public void Unlock() {
        bool oldUnlocked = IsUnlocked;
        _isUnlocked = true;

        if (!oldUnlocked && Unlocked != null)
            Unlocked();
    }

    public int CollectedStars() {
        int total, collected;
        CountStars(out total, out collected);
        return collected;
    }

    /// <summary>
    /// Every level is worth 3 stars at most; for example, four levels holding 3, 2, 0 and 1 stars
    /// give total 12 and collected 6.
    /// </summary>
    public void CountStars(out int total, out int collected) {
        total = collected = 0;
        foreach(var level in _levels) {
            total += 3;
            collected += level.NumberOfStars;
        }

    }

    public virtual void OnBeforeSerialize() { }

    public virtual void OnAfterDeserialize() { }

    /// <summary>
    /// Clears runtime state and all subscribers, outside ones included, so a re-enabled asset
    /// starts locked (unless _startUnlocked) with a new list and no old handlers.
    /// </summary>
    protected virtual void OnDisable() {
        _levels = null;
        _isUnlocked = false;

        SelectedLevelChanged = null;
        Unlocked = null;
		NumberProvider = null;
        LevelCompleted = LevelWillWin = LevelWon = LevelFailed = null;
    }

    public bool Contains(LevelData level) { return _levels.Contains(level); }

    /// <summary>
    /// Returns null when no level has this UniqueId.
    /// </summary>
    public LevelData FindLevel(string uniqueId) { return _levels[uniqueId]; }

    public IEnumerator<LevelData> GetEnumerator() { return _levels.GetEnumerator(); }

    public LevelData SelectedLevel {
        get { return _levels.Selected; }
        set { _levels.Selected = value; }
    }

    /// <summary>
    /// Stores IsUnlocked rather than _isUnlocked, so a region that starts unlocked is saved as
    /// unlocked, alongside the level list's own save object.
    /// </summary>
    public SaveValue Save(SaveDocument document) {
        var saveObject = new SaveObject();

        saveObject[SaveTag.Unlocked] = (SaveValue)IsUnlocked;
        saveObject[SaveTag.Levels] = _levels.Save(document);

        return saveObject;
    }

    /// <summary>
    /// Values that are not a SaveObject are ignored; the unlock flag is always read, but levels
    /// load only when a Levels entry exists.
    /// </summary>
    public void Load(SaveValue saveValue, SaveDocument document) {
        var saveObject = saveValue as SaveObject;

        if (saveObject == null)
            return;

        _isUnlocked = (bool)saveObject[SaveTag.Unlocked];

        if (saveObject.Has(SaveTag.Levels))
            _levels.Load(saveObject[SaveTag.Levels], document);
    }

    /// <summary>
    /// Read-only view over the region's levels that assigns each level its index and region, relays
    /// level events, and tracks the selected level.
    /// </summary>
    public class LevelList : ReadOnlyCollection<LevelData>, ISaveable {
        private enum SaveTag {
            Levels
        }

        LevelData _selected;
        RegionData _region;

        public event Action<LevelData> LevelCompleted, LevelWillWin, LevelWon, LevelFailed;
        public event Action<LevelData, LevelData> SelectedChanged;

        /// <summary>
        /// Each level's Completed handler raises LevelCompleted and then moves the selection to
        /// Top, so finishing a level moves the selection on to the furthest playable level.
        /// </summary>
        public LevelList(RegionData region, List<LevelData> levels) : base(levels) {
            _region = region;			

            for (int i = 0; i < Count; i++) {

                var level = this[i];
                level.NumberProvider = l => IndexOf(l);
                level.RegionProvider = l => _region;

                level.Completed += () => { if (LevelCompleted != null) LevelCompleted(level); Selected = Top; };
                level.WillWin += () => { if (LevelWillWin != null) LevelWillWin(level); };
                level.Won += () => { if (LevelWon != null) LevelWon(level); };
                level.Failed += () => { if (LevelFailed != null) LevelFailed(level); };

            }

            // Selection starts at the first level; with no levels it stays null.
            if (Count > 0) _selected = this[0];
        }

        public LevelData this[string uniqueId] {
            // SingleOrDefault gives null when no id matches and throws if two levels share the id.
            get { return this.SingleOrDefault(i => i.UniqueId == uniqueId); }
        }

        /// <summary>
        /// Levels are saved in list order, each tagged with its asset name.
        /// </summary>
        public SaveValue Save(SaveDocument document) {
            var saveObject = new SaveObject();

            var levelArray = new SaveArray();

            foreach (var level in this)
                levelArray.Add(level.Save(document), level.name);

            saveObject[SaveTag.Levels] = levelArray;

            return saveObject;
        }

        /// <summary>
        /// Save entries are matched to levels by position, not by name: entries beyond Count are
        /// skipped, and levels with no entry stay unchanged. The selection is then reset to Top
        /// without raising SelectedChanged.
        /// </summary>
        public void Load(SaveValue saveValue, SaveDocument document) {

            var saveObject = saveValue as SaveObject;

            if (saveObject == null) 
                return;

            var levelsArray = saveObject[SaveTag.Levels] as SaveArray;

            if (levelsArray != null) {

                for (int i = 0; i < levelsArray.Count; i++) {
                    if (i >= Count) break;

                    this[i].Load(levelsArray[i], document);
                }

            }

            _selected = Top;
        }

        public RegionData Region { get { return _region; } }

        /// <summary>
        /// Yields the playable levels: the first one if it is not completed, plus every uncompleted
        /// level whose predecessor is completed; completion flags [true, true, false, false] yield
        /// only the third level.
        /// </summary>
        public IEnumerable<LevelData> Unlocked {
            get {
                var first = this[0];

                if (!first.IsCompleted)
                    yield return first;

                for (int i = 0; i < Count - 1; i++) {
                    var level1 = this[i];
                    var level2 = this[i + 1];

                    if (level1.IsCompleted && !level2.IsCompleted)
                        yield return level2;
                }
            }
        }

        /// <summary>
        /// Like Unlocked, but it always yields the first level and also every completed level after
        /// it; flags [true, true, false, false] yield the first three levels.
        /// </summary>
        public IEnumerable<LevelData> UnlockedAndCompleted {
            get {
                yield return this[0];

                for (int i = 0; i < Count - 1; i++) {
                    var level1 = this[i];
                    var level2 = this[i + 1];

                    if (level2.IsCompleted || (level1.IsCompleted && !level2.IsCompleted))
                        yield return level2;
                }
            }
        }

        public bool IsAllCompleted {
            get { return this.All(l => l.IsCompleted); }
        }

        public int GetCompletedCount() {
            int count = 0;

            foreach (var level in this) {
                if (level.IsCompleted)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Returns the last level if it is completed, otherwise the last level from Unlocked; with
        /// flags [true, false, true, false], Unlocked yields the second and fourth levels, so Top
        /// is the fourth.
        /// </summary>
        public LevelData Top {
            get {
                var last = this[Count - 1];

                if (last.IsCompleted)
                    return last;
                else
                    return Unlocked.LastOrDefault();
            }
        }

        /// <summary>
        /// Assigning the current level does nothing; a level outside the list throws
        /// ArgumentException, and otherwise SelectedChanged receives the old and new level.
        /// </summary>
        public LevelData Selected {
            get { return _selected; }
            set {
                if (_selected == value) return;

                if (!Contains(value))
                    throw new ArgumentException("Selected level doesn't belong to list");

                var oldSelected = _selected;
                _selected = value;

                if (SelectedChanged != null)
                    SelectedChanged(oldSelected, _selected);
            }
        }

    }

    /// <summary>
    /// Inspector settings for the region's free-flight mode, exposed read-only; StarsNeeded reads
    /// the _startsNeeded field.
    /// </summary>
    [Serializable]
    public class FreeFlightConfig {
        [SerializeField] MissionData _mission;
        [SerializeField] int _balloonReward;
        [SerializeField] int _ballonXpReward, _missionXpReward;
        [SerializeField] float _missionsRewardMultiplier;
        [SerializeField] int _startsNeeded;
             
        public MissionData Mission {
            get { return _mission; }
        }

        public int BalloonReward {
            get { return _balloonReward; }
        }

        public int BalloonXpReward {
            get { return _ballonXpReward; }
        }

        public int MissionXpReward {
            get { return _missionXpReward; }
        }


        public float MissionsRewardMultiplier {
            get { return _missionsRewardMultiplier; }
        }

        public int StarsNeeded {
            get { return _startsNeeded; }
        }      
    }

}
