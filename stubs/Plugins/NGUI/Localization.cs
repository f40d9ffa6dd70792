// Stand-in for the NGUI library: Localization with no text tables (none ships here): Get gives the key, and no key exists.
public static class Localization
{
	private static string mLanguage = "English";

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	public static string Get(string key)
	{
		if (key == null)
		{
			return "";
		}
		return key;
	}

	public static bool Exists(string key)
	{
		return false;
	}
}
