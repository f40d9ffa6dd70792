/*
 * Holds one level's completion and star progress on a ScriptableObject asset, raises events when a
 * win or a fail is reported, and writes or restores that progress through the Framework save
 * system. Win and Fail are the calls that change state and fire events; Save and Load turn the
 * state into a SaveObject keyed by SaveTag and back. Region and Number come from delegates
 * assigned from outside, so those must be set before either property is read. OnDisable clears the
 * progress and the delegates.
 */
using UnityEngine;
using System;

public class LevelData : ScriptableObject, Framework.ISaveable, ISerializationCallbackReceiver
{
    public event Action Completed;
    public event Action WillWin;
    public event Action Won;
    public event Action Failed;

    [ReadOnly, SerializeField] private string _uniqueId;
    public string SceneName { get { return _sceneName; } }
    [SerializeField, HideInInspector] private string _sceneName;
    public string UniqueId { get { return _uniqueId; } }

    public bool IsCompleted { get; private set; }
    public bool Star1IsCompleted { get; private set; }
    public bool Star2IsCompleted { get; private set; }
    public bool Star3IsCompleted { get; private set; }
    public bool xpAwarded { get; private set; }
    /// <summary>
    /// Counts whichever flags are set; stars need not be earned in order, so Star3 alone gives 1.
    /// </summary>
    public int NumberOfStars {
        get {
            return (Star1IsCompleted ? 1 : 0)
                + (Star2IsCompleted ? 1 : 0)
                + (Star3IsCompleted ? 1 : 0);
        }
    }

    public RegionData Region { get { return RegionProvider(this); } }
    public int Number { get { return NumberProvider(this); } }
    public Converter<LevelData, RegionData> RegionProvider;
    public Converter<LevelData, int> NumberProvider;


    /// <summary>
    /// Fires WillWin before any state changes, Completed only on the first win, and Won after the
    /// star flags are merged.
    /// </summary>
    public virtual void Win(bool star1, bool star2, bool star3)
    {
        // The player's attempted a win.
        if (WillWin != null)
        {
            WillWin();
        }

        // The player won.
        bool wasCompleted = IsCompleted;
        IsCompleted = true;

        if (!wasCompleted && Completed != null)
        {
            Completed();
        }

        // Stars are only ever added: a stored (true, true, false) combined with a win of (false,
        // false, true) gives three stars.
        Star1IsCompleted = star1 || Star1IsCompleted;
        Star2IsCompleted = star2 || Star2IsCompleted;
        Star3IsCompleted = star3 || Star3IsCompleted;
        xpAwarded = true;

        if (Won != null)
        {
            Won();
        }
    }

    public virtual void Fail()
    {
        if (Failed != null)
        {
            Failed();
        }
    }

    /// <summary>
    /// The members serve as save keys; Save never writes NumberOfStars, but Load still reads it.
    /// </summary>
    private enum SaveTag
    {
        UniqueId,
        Completed,
        Star1,
        Star2,
        Star3,
        xpAwarded,
        NumberOfStars,
    }

    public Framework.SaveValue Save(Framework.SaveDocument document)
    {
        var saveObject = new Framework.SaveObject();

        saveObject[SaveTag.UniqueId] = _uniqueId;
        saveObject[SaveTag.Completed] = IsCompleted;
        saveObject[SaveTag.Star1] = Star1IsCompleted;
        saveObject[SaveTag.Star2] = Star2IsCompleted;
        saveObject[SaveTag.Star3] = Star3IsCompleted;
        saveObject[SaveTag.xpAwarded] = xpAwarded;

        return saveObject;
    }

    /// <summary>
    /// A value that is not a SaveObject is ignored and leaves the current state untouched. The
    /// completion and star keys are read without a presence check, unlike xpAwarded.
    /// </summary>
    public void Load(Framework.SaveValue saveValue, Framework.SaveDocument document)
    {
        var saveObject = saveValue as Framework.SaveObject;

        if (saveObject == null)
        {
            return;
        }

        IsCompleted = (bool) saveObject[SaveTag.Completed];
        Star1IsCompleted = (bool) saveObject[SaveTag.Star1];
        Star2IsCompleted = (bool) saveObject[SaveTag.Star2];
        Star3IsCompleted = (bool) saveObject[SaveTag.Star3];
        if (saveObject.Has(SaveTag.xpAwarded))
        {
            xpAwarded = (bool) saveObject[SaveTag.xpAwarded];
        }

        // A NumberOfStars entry, 0 when absent, can only raise flags: 2 sets stars one and two on
        // top of what the star keys gave, and any value other than 1, 2 or 3 changes nothing.
        var numberOfStars = (int) saveObject.Get(SaveTag.NumberOfStars, 0);

        if (numberOfStars == 1)
        {
            Star1IsCompleted = true;
        } else if (numberOfStars == 2)
        {
            Star1IsCompleted = true;
            Star2IsCompleted = true;
        } else if (numberOfStars == 3)
        {
            Star1IsCompleted = true;
            Star2IsCompleted = true;
            Star3IsCompleted = true;
        }
    }

    public virtual void OnBeforeSerialize()
    {
    }

    public virtual void OnAfterDeserialize()
    {
    }

    /// <summary>
    /// Resets all progress and both provider delegates when the asset is disabled, so progress is
    /// back only after Load runs again.
    /// </summary>
    protected virtual void OnDisable()
    {
        IsCompleted = false;
        Star1IsCompleted = false;
        Star2IsCompleted = false;
        Star3IsCompleted = false;
        RegionProvider = null;
        NumberProvider = null;
        xpAwarded = false;
    }

    /// <summary>
    /// Marks the level completed without firing Completed or changing any star.
    /// </summary>
    public void Unlock() { IsCompleted = true; }
}
