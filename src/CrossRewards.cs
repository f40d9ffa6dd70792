/*
 * Holds one shared cross-reward advertiser interactor and the advertised app data, and keeps the
 * next time a cross reward becomes available in PlayerPrefs. Only the first Awake builds the
 * interactor, so later instances keep the first instance's advertisedGame.
 */
using UnityEngine;

public class CrossRewards : MonoBehaviour
{
	public const string nextRewardTimeKey = "WarMachinesNextRewardTime";
	public static ModulesSniper.CrossRewards.CrossRewardAdvertiserInteractor plugin;
	public static CrossRewardAppData advertisedGame;

	[SerializeField] private CrossRewardAppData advertised;

	void Awake()
	{
		if(plugin == null)
		{
			ModulesSniper.CrossRewards.ICrossRewardAdvertiser advertiser = ModulesSniper.CrossRewards.CrossRewardAdvertiserFactory.Create();
			plugin = new ModulesSniper.CrossRewards.CrossRewardAdvertiserInteractor(advertiser);
			advertisedGame = advertised;
		} 
	}

	public static System.DateTime NextDateCrossRewardIsAvailable
	{
		set 
		{
			// ToBinary keeps the DateTime Kind inside the stored decimal string, and Save writes
			// it to storage at once.
			PlayerPrefs.SetString(nextRewardTimeKey, value.ToBinary().ToString());
			PlayerPrefs.Save();
		}

		get
		{
			if(PlayerPrefs.HasKey(nextRewardTimeKey))
			{
				string binaryStr = PlayerPrefs.GetString(nextRewardTimeKey);
				long binary;

				if(long.TryParse(binaryStr, out binary))
					return System.DateTime.FromBinary(binary);
			}

			// Returned when the key is missing or can't be parsed, which makes IsAvailable true.
			return System.DateTime.MinValue;
		}
	}

	public static bool IsAvailable()
	{
		// DateTime comparison uses ticks only, not Kind.
		return AppDateTime.UtcNow >= NextDateCrossRewardIsAvailable;
	}

	public static System.TimeSpan TimeUntilAvailable()
	{
		// Example: available at 12:30 with now at 12:00 gives 30 minutes. It gives zero once the
		// reward is available.
		return !IsAvailable() ? NextDateCrossRewardIsAvailable.Subtract(AppDateTime.UtcNow) : System.TimeSpan.Zero;
	}
}
