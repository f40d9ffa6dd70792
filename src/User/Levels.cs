/*
 * Wraps a serialized list of level definitions in per-level progress objects that record
 * completion and best star count, and exposes them as a read-only list in definition order. The
 * constructor builds one Level per LevelData and relays each level's Completed and Won events to
 * the collection-wide LevelCompleted and LevelWon events. UnlockedLevels and TopLevel work out
 * progress from the order of the data list. Save writes each level's state keyed by its UniqueId,
 * and Load matches those keys back through FindLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Framework;

namespace User
{
	public class Levels : IEnumerable, IEnumerable<Levels.Level>, ISaveable, IList<Levels.Level>
	{
        [Serializable]
        public class LevelsData
        {
            [SerializeField]
            private List<LevelData> _levels;

            /// <summary>
            /// The levels.
            /// </summary>
            public List<LevelData> Levels
            {
                get
                {
                    return _levels;
                }
            }

            /// <summary>
            /// Returns the first entry whose UniqueId equals id, or null when none matches, as
            /// List.Find does for reference types.
            /// </summary>
            public LevelData FindLevel(string id)
            {
                return _levels.Find(d => d.UniqueId == id);
            }
        }

        /// <summary>
        /// Holds the progress of one LevelData. Its state changes only through Win and Load.
        /// </summary>
        public class Level : ISaveable
        {
            private enum SaveTag
            {
                Completed, Stars
            }

            private LevelData _data;

            public Level(LevelData data)
            {
                _data = data;
            }

            /// <summary>
            /// Occurs when completed, only once.
            /// </summary>
            public event Action Completed;
            /// <summary>
            /// Occurs when won, which includes completed, but all times.
            /// </summary>
            public event Action Won;

            /// <summary>
            /// Gets the data.
            /// </summary>
            public LevelData Data
            {
                get
                {
                    return _data;
                }
            }

            /// <summary>
            /// Gets the data.
            /// </summary>
            public T GetData<T>() where T : LevelData
            {
                return _data as T;
            }

            /// <summary>
            /// Gets a value indicating whether this <see cref="T:User.Levels+Level"/> is completed at least once.
            /// </summary>
            /// <value><c>true</c> if completed; otherwise, <c>false</c>.</value>
            public bool IsCompleted
            {
                get;
                private set;
            }
            /// <summary>
            /// Gets the topmost achieved stars.
            /// </summary>
            public int Stars
            {
                get;
                private set;
            }
            /// <summary>
            /// Win the level like you was first.
            /// </summary>
            public void Win()
            {
                // Counts as a win with 3 stars.
                Win(3);
            }
            /// <summary>
            /// Win the level by the specified stars.
            /// </summary>
            /// <param name="stars">Stars.</param>
            public void Win(int stars)
            {
                // The old completion flag is read before it is set, so Completed is raised only on
                // the first win while Won is raised on every win.
                bool completed = IsCompleted;

                IsCompleted = true;
                // Stars only ever grows. With Stars at 2, Win(1) keeps 2 and Win(3) raises it to
                // 3.
                Stars = Mathf.Max(Stars, stars);

                if (!completed && Completed != null)
                {
                    Completed();
                }
                if (Won != null)
                {
                    Won();
                }
            }

            #region ISaveable implementation

            public SaveValue Save(SaveDocument document)
            {
                var saveFrame = new SaveObject();

                // Fields are keyed by the SaveTag values, so Load must read the same tags back.
                saveFrame[SaveTag.Completed] = IsCompleted;
                saveFrame[SaveTag.Stars] = Stars;

                return saveFrame;
            }

            public void Load(SaveValue saveValue, SaveDocument document)
            {
                var saveFrame = saveValue as SaveObject;
                // Input that is not a SaveObject leaves the current state unchanged.
                if (saveFrame == null)
                {
                    return;
                }

                // The casts expect both tags to be present with int and bool values. Loading sets
                // progress without raising Completed or Won.
                Stars = (int)saveFrame[SaveTag.Stars];
                IsCompleted = (bool)saveFrame[SaveTag.Completed];
            }

            #endregion
        }

		private Dictionary<LevelData, Level> _levels;
        private LevelsData _data;

        public Levels(LevelsData data)
        {
            _data = data;
            // Levels are looked up by their LevelData object. Dictionary.Add throws if the same
            // LevelData appears twice in the list, so each entry must be unique.
            _levels = new Dictionary<LevelData, Level>();

            foreach (LevelData ld in _data.Levels)
            {
                Level level = new Level(ld);
                // Level is declared inside the loop body, so each handler captures its own level
                // and reports that level, not the last one built.
                level.Completed += () =>
                {
                   if (LevelCompleted != null)
                    {
                        LevelCompleted(level);
                    }
                };
                level.Won += () =>
                {
                   if (LevelWon != null)
                    {
                        LevelWon(level);
                    }
                };
                _levels.Add(ld, level);
            }
        }

        /// <summary>
        /// Occurs when any <see cref="Level"/> is completed.
        /// </summary>
        public event Action<Level> LevelCompleted;
        /// <summary>
        /// Occurs when any <see cref="Level"/> is won.
        /// </summary>
        public event Action<Level> LevelWon;


        /// <summary>
        /// Gets the level for the specified data.
        /// </summary>
        public Level this[LevelData data]
        {
            get
            {
                // Data that is not in the list gives null instead of throwing.
                if (!_levels.ContainsKey(data))
                {
                    return null;
                }
                return _levels[data];
            }
        }


        #region IEnumerable, IEnumerable<Level> implementation

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

        /// <summary>
        /// Gets the unlocked levels.
        /// </summary>
        public IEnumerable<Level> UnlockedLevels
        {
            get
            {
                // The data list must not be empty, or this indexing throws. Because the getter is
                // an iterator, that throw happens on enumeration, not on property access.
                var first = _levels[_data.Levels[0]];

                if (!first.IsCompleted)
                {
                    yield return first;
                }

                // Yields every level whose predecessor is completed while it is not. With A done,
                // B not done and C done, only B is yielded. More than one level can be yielded
                // when there are gaps.
                for (int i = 0; i < _data.Levels.Count - 1; i++)
                {
                    Level current = _levels[_data.Levels[i]];
                    Level next = _levels[_data.Levels[i + 1]];

                    if (current.IsCompleted && !next.IsCompleted)
                    {
                        yield return next;
                    }
                }
            }
        }

        #endregion

        #region IList implementation

        public int IndexOf(Level level)
        {
            // Position comes from the data list, so a level whose Data is not in it gives -1.
            return _data.Levels.IndexOf(level.Data);
        }

        public void Insert(int index, Level item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
		public void Add (Level item)
		{
			throw new NotSupportedException ();
		}
		public void Clear ()
		{
			throw new NotSupportedException ();
		}
		public bool Contains (Level item)
		{
            // Checks against the wrapped Level objects, not their data.
            return _levels.ContainsValue(item);
		}
		public void CopyTo (Level[] array, int arrayIndex)
		{
			throw new NotSupportedException ();
		}
		public bool Remove (Level item)
		{
			throw new NotSupportedException ();
		}

		public int Count
		{
			get
			{
				return _data.Levels.Count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

        public Level this[int index]
        {
            get
            {
                // Index follows data list order. An index out of range throws from the list
                // indexer.
                return _levels[_data.Levels[index]];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IEnumerator<Level> GetEnumerator()
        {
            // Enumerates in data list order rather than dictionary order, which keeps it
            // consistent with the int indexer and IndexOf.
            return _data.Levels.Select(ld => _levels[ld]).GetEnumerator();
        }
        
        #endregion

        /// <summary>
        /// Gets a value indicating whether all levels are completed.
        /// </summary>
        /// <value><c>true</c> if all levels are completed; otherwise, <c>false</c>.</value>
        public bool IsAllLevelsCompleted
        {
            get
            {
                // For an empty list this is true, since All holds vacuously.
                return _levels.Values.All(l => l.IsCompleted);
            }
        }
        /// <summary>
        /// Gets the top level: the last level if it is completed, otherwise the last unlocked level.
        /// </summary>
        /// <value>The top level.</value>
        public Level TopLevel
        {
            get
            {
                // Last throws on an empty data list.
                Level last = _levels[_data.Levels.Last()];

                if (last.IsCompleted)
                {
                    return last;
                }
                // Gives null when no level is unlocked.
                return UnlockedLevels.LastOrDefault();
            }
        }

        #region ISaveable implementation

        public SaveValue Save(SaveDocument document)
        {
            var saveFrame = new SaveObject();

            foreach (var d in _levels)
            {
                // Each level is stored as a nested SaveObject under its UniqueId.
                saveFrame[d.Key.UniqueId] = d.Value.Save(document);
            }
            
            return saveFrame;
        }

        public void Load(SaveValue saveValue, SaveDocument document)
        {
            var saveFrame = saveValue as SaveObject;
            if (saveFrame == null)
            {
                return;
            }
            
            foreach (var pair in saveFrame)
            {
                // Saved ids that match no current level are skipped. Levels missing from the save
                // keep their present state.
                var levelData = _data.FindLevel(pair.Key);
                Level level;
                if (levelData != null && _levels.TryGetValue(levelData, out level))
                {
                    level.Load(pair.Value, document);
                }
            }
        }

        #endregion
	}
}
