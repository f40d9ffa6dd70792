/*
 * Finds the app's Android internal files directory. It tries a raw JNI call first, then
 * AndroidJavaObject calls, then Unity's persistentDataPath. Each JNI-based method catches
 * exceptions and reports an empty path plus an error message instead of throwing. Three fixed path
 * strings are also exposed.
 */
using System;
using System.IO;
using UnityEngine;

public class FileSystemFinder
{
	public static string InternalDataPath
	{ 
		get 
		{
			return "/data/data/com.zalnoro.sniper3d/files";
		} 
	}
  
	public static string ExternalDataPath
	{ 
		get 
		{
			return "/mnt/sdcard/Android/data/com.zalnoro.sniper3d/files";
		} 
	}
  
	public static string NoMountDataPath
	{ 
		get 
		{
			return "/sdcard/Android/data/com.zalnoro.sniper3d/files";
		} 
	} 
  
	public static string GetAndroidDataPathWay1(out string error)
	{
		string path = string.Empty;
		error = string.Empty;
		try
		{
			// Gets the getFilesDir method from ContextWrapper and calls it on the current activity
			// object through raw JNI handles.
			IntPtr activityClass = AndroidJNI.FindClass("android/content/ContextWrapper");
			IntPtr getFilesDir = AndroidJNIHelper.GetMethodID(activityClass, "getFilesDir", "()Ljava/io/File;");
			using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					IntPtr fileObject = AndroidJNI.CallObjectMethod(currentActivity.GetRawObject(), getFilesDir, new jvalue[0]);
					IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
					IntPtr getAbsolutePath = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
					// Gives the absolute path. Way2 asks for the canonical path, which also
					// resolves symbolic links.
					path = AndroidJNI.CallStringMethod(fileObject, getAbsolutePath, new jvalue[0]);
				}
			}
		}
		catch(Exception e)
		{
			error = "exception: " + e.Message;
		}

		return path;
	}

	public static string GetAndroidDataPathWay2(out string error)
	{
		string path = string.Empty;
		error = string.Empty;
		try
		{
			using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	        {
				using(AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
		        	// The same lookup through AndroidJavaObject wrappers, used when Way1 gives an
		        	// empty path.
		        	path = currentActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getCanonicalPath");
				}
			}
		}
		catch(Exception e)
		{
			error = "exception: " + e.Message;
		}

		return path;
	}

	public static string GetFilePath()
	{
		// The error text from each attempt is overwritten and never returned, so callers only see
		// the path.
		string path, error = string.Empty;
		path = GetAndroidDataPathWay1(out error);
		
		if(string.IsNullOrEmpty(path))
		{
			path = GetAndroidDataPathWay2(out error);
		}
		
		// By using Unity API
		if(string.IsNullOrEmpty(path))
		{
			// Used when both JNI attempts give empty paths.
			path = Application.persistentDataPath;
		}
		
		return path;
	}
}
