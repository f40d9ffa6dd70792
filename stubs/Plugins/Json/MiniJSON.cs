// Stand-in for Facebook's MiniJSON: Deserialize gives Dictionary<string,object>/List<object>/string/long/double/bool/null (null on malformed text); System.Text.Json parses.
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				return Prime31.JsonTree.Parse(json);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
