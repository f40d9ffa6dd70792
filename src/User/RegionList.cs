/*
 * Ordered, read-only list of regions that numbers each region by index and re-raises region and
 * level events with the region attached. Unlocking a region also selects it, and
 * RegionSelectedLevelChanged fires both when a region's own level selection moves and when the
 * selected region changes. Saving keys each region by UniqueId; loading restores the regions it
 * finds and then selects Top.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Framework;

namespace User {
    public class RegionList : ReadOnlyCollection<RegionData>, ISaveable {

        RegionData _selected;

        public event Action<RegionData> RegionUnlocked;
        public event Action<RegionData, RegionData> SelectedRegionChanged;
        public event Action<RegionData, LevelData> RegionLevelCompleted, RegionLevelWillWin, RegionLevelWon, RegionLevelFailed;
        public event Action<RegionData, LevelData, LevelData> RegionSelectedLevelChanged;

        /// <summary>
        /// Requires at least one region, because the selection starts at the first one.
        /// </summary>
        public RegionList(List<RegionData> regions) : base(regions) {
            for (int i = 0; i < Count; i++) {
                var region = this[i];
				region.NumberProvider = r => IndexOf(r);
                // The unlocked region becomes selected after RegionUnlocked is raised.
                region.Unlocked += () => { if (RegionUnlocked != null) RegionUnlocked(region); Selected = region; };

                region.LevelCompleted += (level) => { if (RegionLevelCompleted != null) RegionLevelCompleted(region, level); };
                region.LevelWillWin += (level) => { if (RegionLevelWillWin != null) RegionLevelWillWin(region, level); };
                region.LevelWon += (level) => { if (RegionLevelWon != null) RegionLevelWon(region, level); };
                region.LevelFailed += (level) => { if (RegionLevelFailed != null) RegionLevelFailed(region, level); };
                region.SelectedLevelChanged += (oldLevel, newLevel) => { if (RegionSelectedLevelChanged != null) RegionSelectedLevelChanged(region, oldLevel, newLevel); };

            }

            _selected = this[0];
        }

        /// <summary>
        /// Unlocks the region after the given one and does nothing for the last region. A region
        /// not in the list has index -1, so the first region gets unlocked.
        /// </summary>
        public void UnlockNextRegion(RegionData region) {
            int i = IndexOf(region);

            if (i >= Count - 1)
                return;

            this[i + 1].Unlock();
        }

        public SaveValue Save(SaveDocument document) {
            SaveObject saveValue = new SaveObject();

            foreach (var region in this) {
                saveValue[region.UniqueId, region.name] = region.Save(document);
            }

            return saveValue;
        }

        /// <summary>
        /// Keys that match no region are ignored, and regions missing from the save keep their
        /// state. The selection then moves to Top without raising events.
        /// </summary>
        public void Load(SaveValue saveValue, SaveDocument document) {
            var saveObject = saveValue as SaveObject;

            if (saveObject == null)
                return;

            foreach (var pair in saveObject) {
                var region = this[pair.Key];

                if (region != null)
                    region.Load(pair.Value, document);
            }

            _selected = Top;
        }

        public RegionData this[string id] {
            // Null when no region has the id; duplicate ids throw. Assignment is not supported.
            get { return this.SingleOrDefault(r => r.UniqueId == id); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Searches regions in list order and returns the first match, or null.
        /// </summary>
        public LevelData FindLevel(string uniqueId) {
            foreach (var region in this) {
                var level = region.FindLevel(uniqueId);

                if (level != null)
                    return level;
            }

            return null;
        }

        /// <summary>
        /// The last region that is both unlocked and not hidden, or null if there is none.
        /// </summary>
        public RegionData Top {
            get { return this.Where(r => r.IsUnlocked && !r.Hidden).LastOrDefault(); }
        }

        public RegionData Selected {
            get { return _selected; }
            set {
                if (_selected == value)
                    return;

                if (value == null)
                    throw new ArgumentNullException("Selected region can't be null");

                if (!Contains(value))
                    throw new ArgumentException("Region not on region list");

                var oldRegion = _selected;
                // This is read from the outgoing region before _selected changes, so the level
                // event reports the previous region's level as old and the new region's level as
                // new.
                var oldLevel = Selected.SelectedLevel;

                _selected = value;

                if (SelectedRegionChanged != null)
                    SelectedRegionChanged(oldRegion, _selected);

                if (RegionSelectedLevelChanged != null)
                    RegionSelectedLevelChanged(_selected, oldLevel, Selected.SelectedLevel);

            }
        }

        public LevelData SelectedLevel {
            get { return Selected.SelectedLevel; }
            set {
                // Selects the region the level reports first, then the level within it, so both
                // the region and level selection events can fire.
                Selected = value.Region;
                Selected.SelectedLevel = value;
            }
        }
    }
}
