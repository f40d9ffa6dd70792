/*
 * Concrete lottery rewards: an airplane added to the user's inventory, a coin amount added to soft
 * currency, and unlocks of the drop and flares powerups. Each overrides name, thumbnail,
 * availability and award from LotteryRewardData; the coin and powerup rewards load their thumbnail
 * from Resources by a stored path every time it is read.
 */
using UnityEngine;

public class AirplaneLotteryRewardData : LotteryRewardData
{
    [SerializeField] private AirplaneData _airplane;

    public override string Name
    {
        get { return _airplane.Name; }
    }

    public override bool IsAvailable()
    {
        // Available only while the user owns none of this airplane, so it stops being offered once
        // it has been awarded.
        return App.User.Inventory[_airplane].Amount <= 0;
    }

    public override Texture2D Thumbnail
    {
        get { return _airplane.Thumbnail2D;}
    }
    
    public override void Award()
    {
        App.User.Inventory.Add(_airplane, 1);
    }
}

public class CoinsLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver
{
    [SerializeField, ReadOnly] private string _thumbnailPath;
    [SerializeField] private int _amount;

    public override Texture2D Thumbnail
    {
        // Loaded again on every read; the cast yields null if the path does not resolve to a
        // Texture2D.
        get { return Resources.Load(_thumbnailPath) as Texture2D; }
    }

    public int Amount
    {
        get { return _amount; }
    }

    public override void Award()
    {
        App.User.SoftCurrency += Amount;
    }

    public override string Name
    {
        get
        {
            // Puts the amount before a localized label, so 500 gives "500 " followed by the coin
            // text.
            return (Amount.ToString() + " " + Localization.Get("PackagesScreenCoins"));
        }
    }

    public override bool IsAvailable()
    {
        // Coins can be won any number of times.
        return true;
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}

public class DropPowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver
{
    [SerializeField, ReadOnly] private string _thumbnailPath;

    public override Texture2D Thumbnail
    {
        get { return Resources.Load(_thumbnailPath) as Texture2D; }
    }

    public override void Award()
    {
        App.User.SetUnlockedPowerup(User.Profile.PowerupType.DROP, true);
    }

    public override string Name
    {
        get
        {
            return Localization.Get("DropPowerupName");
        }
    }

    public override bool IsAvailable()
    {
        // Offered only until the drop powerup is unlocked; the flares reward below follows the
        // same rule for its own type.
        return !App.User.HasUnlockedPowerup(User.Profile.PowerupType.DROP);
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}

public class FlaresPowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver
{
    [SerializeField, ReadOnly] private string _thumbnailPath;

    public override Texture2D Thumbnail
    {
        get { return Resources.Load(_thumbnailPath) as Texture2D; }
    }

    public override void Award()
    {
        App.User.SetUnlockedPowerup(User.Profile.PowerupType.FLARES, true);
    }

    public override string Name
    {
        get { return Localization.Get("FlaresPowerupName"); }
    }

    public override bool IsAvailable()
    {
        return !App.User.HasUnlockedPowerup(User.Profile.PowerupType.FLARES);
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
