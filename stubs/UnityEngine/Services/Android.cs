// Stand-in for Unity's Android Java bridge: no Android device here, so objects are empty, calls do nothing and return default values (null objects, 0, null strings, IntPtr.Zero); only these answer: java.util.Locale with the stand-in device's English (en, US) locale, com.zalnoro.appdatetime.AppDateTime getBootTime with this machine's boot time (UTC milliseconds), and com.ads.SDKManager exit by quitting the application.
using System;

#pragma warning disable CS8981

namespace UnityEngine
{
	public struct jvalue
	{
	}

	public class AndroidJavaObject : IDisposable
	{
		const string Locale = "java.util.Locale";
		const string DateTimeClass = "com.zalnoro.appdatetime.AppDateTime";
		const string AdsManager = "com.ads.SDKManager";

		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		ReturnType Answer<ReturnType>(string methodName)
		{
			object answer = null;
			if (_className == Locale)
			{
				answer = methodName == "getDefault" ? new AndroidJavaObject(Locale) : methodName == "getLanguage" ? "en" : methodName == "getCountry" ? "US" : null;
			}
			else if (_className == DateTimeClass && methodName == "getBootTime")
			{
				answer = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Environment.TickCount64;
			}
			return answer is ReturnType ? (ReturnType)answer : default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			if (_className == AdsManager && methodName == "exit")
			{
				Application.Quit();
			}
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public IntPtr GetRawClass()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name)
		{
			return IntPtr.Zero;
		}

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return IntPtr.Zero;
		}

		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return null;
		}
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			return IntPtr.Zero;
		}

		public static jvalue[] CreateJNIArgArray(object[] args)
		{
			return new jvalue[args.Length];
		}
	}
}
