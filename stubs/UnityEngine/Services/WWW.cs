// Stand-in for Unity's WWW, WWWForm, Caching and AssetBundle: real HTTP (System.Net.Http) in the background, file:// reads; there is no network, so a host goes only where WWW_HOST_MAP="host=addr:port,..." sends it on this machine (https goes as http there, the Host header stays the original; as in Unity, no download is done in the frame that started it); bundle assets come from AssetBundle.RegisterAsset, else a blank placeholder prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		readonly string _url;
		readonly Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		readonly int _frame = Time.frameCount;
		byte[] _bytes;
		string _error;
		Texture2D _texture;
		AssetBundle _assetBundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			Task.Run(() => Fetch(postData, headers, null, 0));
		}

		WWW(string url, int version)
		{
			_url = url;
			string cached = Caching.FileOf(url, version);
			if (File.Exists(cached))
			{
				_bytes = File.ReadAllBytes(cached);
				_done = true;
				return;
			}
			Task.Run(() => Fetch(null, null, cached, version));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version);
		}

		// Like Unity's, a download is never done in the frame that started it.
		bool Done
		{
			get { return _done && Time.frameCount > _frame; }
		}

		public bool isDone
		{
			get { return Done; }
		}

		public float progress
		{
			// Progress is only 0 or 1 in this stub, while Unity's progress also gives fractions
			// while a download runs.
			get { return Done ? 1f : 0f; }
		}

		public string error
		{
			get { return Done ? _error : null; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return Done ? _responseHeaders : new Dictionary<string, string>(); }
		}

		public byte[] bytes
		{
			get { return Done && _bytes != null ? _bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] data = bytes;
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}

		public Texture2D texture
		{
			get
			{
				if (_texture == null && Done)
				{
					_texture = new Texture2D(2, 2);
					_texture.LoadImage(bytes);
					_texture.name = FileName(_url);
				}
				return _texture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && Done && _error == null && _bytes != null && _bytes.Length > 0)
				{
					// This stub never reads the downloaded bytes: the bundle carries only a name,
					// and Load takes assets from RegisterAsset. Unity loads the assets stored in
					// the downloaded bundle instead.
					_assetBundle = new AssetBundle();
					_assetBundle.name = FileName(_url);
				}
				return _assetBundle;
			}
		}

		public void Dispose()
		{
			if (!Done)
			{
				_cancel.Cancel();
			}
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers, string cacheFile, int version)
		{
			try
			{
				Uri original = new Uri(_url);
				Uri uri = Map(original);
				if (!uri.IsFile && !uri.IsLoopback)
				{
					throw new HttpRequestException("no network here: " + original.Host + " is not mapped to this machine by WWW_HOST_MAP");
				}
				if (uri.IsFile)
				{
					_bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
					request.Headers.Host = original.Authority;
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(header.Key);
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
					{
						_bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
						{
							_responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
						}
						if (!response.IsSuccessStatusCode)
						{
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				if (_error == null && cacheFile != null)
				{
					Caching.Store(cacheFile, _bytes);
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			_done = true;
		}

		static Uri Map(Uri uri)
		{
			string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
			if (string.IsNullOrEmpty(map) || uri.IsFile)
			{
				return uri;
			}
			foreach (string pair in map.Split(','))
			{
				string[] parts = pair.Trim().Split('=');
				if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
				{
					UriBuilder builder = new UriBuilder(uri) { Scheme = "http", Port = 80 };
					string[] target = parts[1].Trim().Split(':');
					builder.Host = target[0];
					if (target.Length > 1)
					{
						builder.Port = int.Parse(target[1]);
					}
					return builder.Uri;
				}
			}
			return uri;
		}

		internal static string FileName(string url)
		{
			Uri uri;
			string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
			return Path.GetFileName(path.Split('?')[0]);
		}
	}

	public sealed class WWWForm
	{
		readonly StringBuilder _data = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			_data.Append(_data.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(_data.ToString()); }
		}
	}

	public static class Caching
	{
		public static bool ready
		{
			get { return true; }
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(FileOf(url, version));
		}

		internal static string FileOf(string url, int version)
		{
			return Path.Combine(EngineHost.DataFolder, "Cache", WWW.FileName(url) + "." + version);
		}

		internal static void Store(string file, byte[] data)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
		}
	}

	public sealed class AssetBundle : Object
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		internal AssetBundle()
		{
		}

		public static void RegisterAsset(string assetName, Object asset)
		{
			_assets[assetName] = asset;
		}

		internal static void ClearAssets()
		{
			_assets.Clear();
		}

		public Object Load(string name, Type type)
		{
			Object asset;
			if (!_assets.TryGetValue(name, out asset))
			{
				// A name that was never registered gets a blank prefab in this stub, while Unity
				// returns null for an asset the bundle does not contain.
				_assets[name] = asset = EngineHost.CreatePrefab(name);
			}
			return Resources.Match(asset, type);
		}
	}
}
