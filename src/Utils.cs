/*
 * Shared static helpers for a mini-game. ParticleFX spawns a configured particle prefab through an
 * injected object manager, schedules its removal and refuses to spawn again until a minimum
 * interval has passed. The other members are independent: text XOR and hex digests, list and null
 * filtering, a middle-weighted random value, coroutine waits that ignore or follow physics timing,
 * and transform and NGUI texture scaling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Framework;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Utils
{
    [Serializable]
    public class ParticleFX
    {
        [SerializeField] private ParticleSystem _particleFX;
        [SerializeField] private Vector3 _particleOffset;
        [SerializeField] private Vector3 _particleRotation;
        [SerializeField] private float _repeatMinTime;
        [SerializeField] private float _timeToDestroy;

        /// <summary>
        /// Time of the last spawn, measured from level load. It starts at 0, so calls made before
        /// _repeatMinTime has elapsed since load are refused.
        /// </summary>
        private float _time;

        /// <summary>
        /// Returns null when throttled. For example, with _repeatMinTime 0.5 and a spawn at 3.0, a
        /// call at 3.2 returns null and a call at 3.5 spawns.
        /// </summary>
        public GameObject showEffect(IUnityObjectManager manager, Vector3 target)
        {
            if (Time.timeSinceLevelLoad >= _time + _repeatMinTime)
            {
                GameObject effect = manager.Instantiate(_particleFX.gameObject, target + _particleOffset, Quaternion.Euler(_particleRotation)) as GameObject;
                // Destruction is scheduled at spawn, so the caller never has to clean up the
                // effect.
                manager.Destroy(effect, _timeToDestroy);
                _time = Time.timeSinceLevelLoad;
                return effect;
            }
            return null;
        }

        public GameObject Prefab
        {
            get { return _particleFX.gameObject; }
        }
    }

    /// <summary>
    /// Filtering is lazy, so the source is read only when the result is enumerated.
    /// </summary>
    public static IEnumerable<TSource> Compact<TSource>(this IEnumerable<TSource> list)
    {
        return list.Where(element => element != null);
    }

    /// <summary>
    /// XOR with the same key is its own inverse, so a second call restores the text; for example
    /// 'A' (65) ^ 1 gives '@' (64). Characters outside ASCII become '?' before the XOR and cannot
    /// be restored.
    /// </summary>
    public static string EncryptDecrypt(string text, byte key)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(bytes[i] ^ key);
        }
        return Encoding.ASCII.GetString(bytes);
    }

    /// <summary>
    /// Returns the 16-byte digest as 32 lowercase hex characters. The input is ASCII-encoded, so
    /// non-ASCII characters hash as '?'.
    /// </summary>
    public static string CalculateMD5Hash(string data)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] plainTextBytes = Encoding.ASCII.GetBytes(data);
        byte[] hashBytes = md5.ComputeHash(plainTextBytes);
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            result.Append(hashBytes[i].ToString("X2"));
        }
        return result.ToString().ToLower();
    }

    /// <summary>
    /// Key and data are UTF-8 encoded, and the 20-byte MAC is returned as 40 lowercase hex
    /// characters.
    /// </summary>
    public static string CalculateHMACSHA1Hash(string data, string key)
    {
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        sha1.Initialize();
        HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(key), false);
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(data);
        byte[] hashBytes = hmacsha1.ComputeHash(plainTextBytes);
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            result.Append(hashBytes[i].ToString("X2"));
        }
        return result.ToString().ToLower();
    }

    public static string NullIfEmpty(this string x)
    {
        return !string.IsNullOrEmpty(x) ? x : null;
    }

    /// <summary>
    /// The Conditional attribute removes calls from builds where UNITY_EDITOR is not defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void DrawCross(Vector3 position, float size, Color color, float duration)
    {
        Debug.DrawLine(position - Vector3.right * size / 2, position + Vector3.right * size / 2, color, duration);
        Debug.DrawLine(position - Vector3.up * size / 2, position + Vector3.up * size / 2, color, duration);
        Debug.DrawLine(position - Vector3.forward * size / 2, position + Vector3.forward * size / 2, color, duration);
    }

    /// <summary>
    /// Averaging three uniform draws keeps the result in range but clusters it near the middle. For
    /// example, draws 2, 5 and 8 in 0..10 give 5.
    /// </summary>
    public static float normalRandomRange(float min, float max)
    {
        return (Random.Range(min, max) + Random.Range(min, max) + Random.Range(min, max)) / 3;
    }

    /// <summary>
    /// Items from list2 are added when no item of list1 has the same hash code. Because they are
    /// not compared with each other, repeats within list2 are all kept.
    /// </summary>
    public static List<T> Union<T>(List<T> list1, List<T> list2)
    {
        List<T> union = new List<T>(list1);
        foreach (T data in list2)
        {
            bool found = false;
            foreach (T foundedData in list1)
            {
                if (foundedData.GetHashCode() == data.GetHashCode())
                {
                    found = true;
                }
            }

            if (!found)
            {
                union.Add(data);
            }
        }

        return union;
    }

    /// <summary>
    /// Uses real time, so the wait still ends while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator WaitForSecondsNoTimeScale(float seconds)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < seconds)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Adds one fixedDeltaTime per physics step, so the wait follows simulated time rather than
    /// frames.
    /// </summary>
    public static IEnumerator WaitForSecondsFixed(float seconds)
    {
        float elapsedTime = 0f;
        while (elapsedTime < seconds)
        {
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
    public static IEnumerator WaitForSecondsFixed(float seconds, Func<bool> breakCheck)
    {
        float elapsedTime = 0f;
        while (elapsedTime < seconds)
        {
            // The check runs before each step and ends the wait at once when it returns true.
            if (breakCheck()) yield break;
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    public static T GetComponentUpwards<T>(this GameObject go) where T : Component
    {
        return GetComponentUpwards<T>(go.transform);
    }

    public static T GetComponentUpwards<T>(this Component component) where T : Component
    {
        // Starts with the object's own transform, then walks up the parents. Returns null if no
        // transform up to the root has a T.
        for (Transform t = component.transform; t != null; t = t.parent)
        {
            T result = t.GetComponent<T>();
            if (result)
                return result;
        }
        return null;
    }

    public static void ResetLocal(this Transform value)
    {
        value.localPosition = Vector3.zero;
        value.localRotation = Quaternion.identity;
        value.localScale = Vector3.one;
    }

    /// <summary>
    /// Scales all three axes by the same factor so that each axis fits its target. Axes that are
    /// zero are skipped. For example, (4,2,1) with target (2,2,2) is halved to (2,1,0.5), and y
    /// then already fits.
    /// </summary>
    public static Vector3 ResizeToFit(this Vector3 value, Vector3 target)
    {
        for (int i = 0; i < 3; ++i)
        {
            if (target[i] != 0 && value[i] != 0 && value[i] > target[i])
            {
                value *= target[i] / value[i];
            }
        }
        return value;
    }

    /// <summary>
    /// Keeps the x scale and sets y to match the texture aspect. For example, a 200×100 texture at
    /// x scale 50 gives a y scale of 25.
    /// </summary>
    public static void MainTextureKeepWidth(this UITexture value, Texture texture)
    {
        value.mainTexture = texture;
        value.transform.localScale = new Vector3(
			value.transform.localScale.x,
			texture.height * value.transform.localScale.x / texture.width,
			value.transform.localScale.z);
    }

    /// <summary>
    /// Keeps the y scale and sets x from the texture's width-to-height ratio.
    /// </summary>
    public static void MainTextureKeekHeight(this UITexture value, Texture texture)
    {
        value.mainTexture = texture;
        value.transform.localScale = new Vector3(
			texture.width * value.transform.localScale.y / texture.height,
			value.transform.localScale.y,
			value.transform.localScale.z);
    }
}
