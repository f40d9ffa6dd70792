/*
 * Lottery reward that unlocks the smoke powerup. It is offered only while that powerup is still
 * locked, takes its name from localization, and loads its thumbnail from Resources through a
 * stored path on every read.
 */
using UnityEngine;

public class SmokePowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver
{
    [SerializeField, ReadOnly] private string _thumbnailPath;

    public override Texture2D Thumbnail
    {
        get { return Resources.Load(_thumbnailPath) as Texture2D; }
    }

    public override void Award()
    {
        App.User.SetUnlockedPowerup(User.Profile.PowerupType.SMOKE, true);
    }

    public override string Name
    {
        get
        {
            return Localization.Get("SmokePowerupName");
        }
    }

    public override bool IsAvailable()
    {
        return !App.User.HasUnlockedPowerup(User.Profile.PowerupType.SMOKE);
    }

    #region Serialization callbacks

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
    #endregion
}
