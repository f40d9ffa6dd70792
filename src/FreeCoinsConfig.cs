/// <summary>
/// Fixed coin amounts granted for a video ad and a cross reward.
/// </summary>
public class FreeCoinsConfig
{
public const int coinsPerVideo = 500;
public const int coinsPerCrossReward = 5000;
}
