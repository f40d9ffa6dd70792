/*
 * Lottery reward that unlocks the water powerup, offered only while that powerup is still locked;
 * its name is localized and its thumbnail is loaded from Resources by path on every read.
 */
using UnityEngine;

public class WaterPowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver
{
    [SerializeField, ReadOnly] private string _thumbnailPath;

    public override Texture2D Thumbnail
    {
        get { return Resources.Load(_thumbnailPath) as Texture2D; }
    }

    public override void Award()
    {
        App.User.SetUnlockedPowerup(User.Profile.PowerupType.WATER, true);
    }

    public override string Name
    {
        get { return Localization.Get("WaterPowerupName"); }
    }

    public override bool IsAvailable()
    {
        return !App.User.HasUnlockedPowerup(User.Profile.PowerupType.WATER);
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
