// Stand-in for the KeychainAccess device secure-storage plugin: the one string is kept in a file under Application.persistentDataPath, so it survives restarts.
using System.IO;
using UnityEngine;

public static class KeychainAccess
{
	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "KeychainAccess.txt"); }
	}

	public static string GetKeychainString()
	{
		return File.Exists(FilePath) ? File.ReadAllText(FilePath) : string.Empty;
	}

	public static void SaveKeychainString(string value)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, value ?? string.Empty);
	}
}
