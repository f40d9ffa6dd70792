/*
 * Base type for lottery rewards whose defaults are placeholders: no thumbnail, an empty name,
 * never available, and an Award that only logs a warning, so subclasses override each of them.
 */
using UnityEngine;

public class LotteryRewardData : ScriptableObject
{
    public virtual Texture2D Thumbnail { 
        get { return null; }
    }

    public virtual bool IsAvailable()
    {
        return false;
    }

    public virtual string Name
    {
        get { return string.Empty; }
    }

    public virtual void Award()
    {
        Debug.LogWarning("called the parent award function");
    }
}
