/*
 * Saves a tree of SaveValue nodes to disk and loads it back. Save turns the document into JSON
 * through the recursive Write, encrypts it, and replaces the target through a temporary file. Load
 * reverses this with Decrypt, a check of the top-level shape and the recursive Read. Both log a
 * warning and return false or null on failure instead of throwing. Floats are written so that Read
 * can tell them apart from ints.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;

namespace Framework
{
	// A save file: {"Version": n, "Root": {...}} as UTF-8 JSON, encrypted with AES (CBC, PKCS7) under the given key,
	// the random 16-byte IV first in the file.
	public class SaveDocument
	{
		readonly SaveObject _root;

		public SaveDocument()
			: this(new SaveObject())
		{
		}

		SaveDocument(SaveObject root)
		{
			_root = root;
		}

		public int Version { get; set; }

		public SaveObject Root
		{
			get { return _root; }
		}

		#region Save

		/// <summary>
		/// Encryption runs before anything touches the disk, and the bytes go to path + ".tmp"
		/// first, so a failure part way through leaves an existing save at path intact.
		/// </summary>
		public bool Save(string path, byte[] key)
		{
			try
			{
				byte[] data = Encrypt(ToJson(), key);

				// Resolving the full path first gives a real folder even for a bare file name,
				// whose own directory name would be empty.
				string folder = Path.GetDirectoryName(Path.GetFullPath(path));
				Directory.CreateDirectory(folder);

				string temporary = path + ".tmp";
				File.WriteAllBytes(temporary, data);
				File.Move(temporary, path, true);

				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("SaveDocument: could not save " + path + ": " + e.Message);
				return false;
			}
		}

		byte[] ToJson()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// The writer is disposed, which flushes it, before ToArray reads the stream. Read
				// earlier, the stream could still lack buffered output.
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					writer.WriteStartObject();
					writer.WriteNumber("Version", Version);
					writer.WritePropertyName("Root");
					Write(writer, _root);
					writer.WriteEndObject();
				}

				return stream.ToArray();
			}
		}

		/// <summary>
		/// SaveObject and SaveArray are tested first because, built through the protected
		/// constructor, they carry a null Value and would otherwise be written as null. Leaves only
		/// hold bool, int, float or string, so the last branch takes the rest as a string.
		/// </summary>
		static void Write(Utf8JsonWriter writer, SaveValue value)
		{
			SaveObject saveObject = value as SaveObject;
			SaveArray saveArray = value as SaveArray;

			if (saveObject != null)
			{
				writer.WriteStartObject();
				foreach (var pair in saveObject)
				{
					writer.WritePropertyName(pair.Key);
					Write(writer, pair.Value);
				}
				writer.WriteEndObject();
			}
			else if (saveArray != null)
			{
				writer.WriteStartArray();
				foreach (SaveValue item in saveArray)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value == null || value.Value == null)
			{
				writer.WriteNullValue();
			}
			else if (value.Value is bool)
			{
				writer.WriteBooleanValue((bool)value.Value);
			}
			else if (value.Value is int)
			{
				writer.WriteNumberValue((int)value.Value);
			}
			else if (value.Value is float)
			{
				WriteFloat(writer, (float)value.Value);
			}
			else
			{
				writer.WriteStringValue((string)value.Value);
			}
		}

		/// <summary>
		/// JSON has no NaN or infinity, so those are written as 0. A whole number gets ".0" so that
		/// Read takes it back as a float: 3f formats as "3" and is written as 3.0, while 1.5f stays
		/// 1.5.
		/// </summary>
		static void WriteFloat(Utf8JsonWriter writer, float number)
		{
			if (float.IsNaN(number) || float.IsInfinity(number))
			{
				writer.WriteNumberValue(0);
				return;
			}

			string text = number.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
			if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
			{
				text += ".0";
			}

			writer.WriteRawValue(text);
		}

		#endregion

		#region Load

		/// <summary>
		/// Returns null without a warning when the file is missing. A failed decryption, invalid
		/// JSON, a non-object Root, or a missing or non-numeric Version also give null. A Version
		/// that is not a 32-bit integer throws in GetInt32 and ends in the catch.
		/// </summary>
		public static SaveDocument Load(string path, byte[] key)
		{
			try
			{
				if (!File.Exists(path))
				{
					return null;
				}

				using (JsonDocument json = JsonDocument.Parse(Decrypt(File.ReadAllBytes(path), key)))
				{
					JsonElement version;
					JsonElement root;
					if (json.RootElement.ValueKind != JsonValueKind.Object
						|| !json.RootElement.TryGetProperty("Root", out root) || root.ValueKind != JsonValueKind.Object
						|| !json.RootElement.TryGetProperty("Version", out version) || version.ValueKind != JsonValueKind.Number)
					{
						return null;
					}

					SaveDocument document = new SaveDocument((SaveObject)Read(root));
					document.Version = version.GetInt32();
					return document;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("SaveDocument: could not load " + path + ": " + e.Message);
				return null;
			}
		}

		static SaveValue Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					SaveObject saveObject = new SaveObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						saveObject[property.Name] = Read(property.Value);
					}
					return saveObject;
				case JsonValueKind.Array:
					SaveArray saveArray = new SaveArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						saveArray.Add(Read(item));
					}
					return saveArray;
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int integer;
					// A number becomes an int only when it is written without '.' or an exponent
					// and fits in 32 bits: "5" gives 5, "5.0" gives 5f, and "3000000000" falls
					// through to GetSingle.
					if (element.GetRawText().IndexOfAny(new[] { '.', 'E', 'e' }) < 0 && element.TryGetInt32(out integer))
					{
						return integer;
					}
					return element.GetSingle();
				default:
					return null;
			}
		}

		#endregion

		#region Encryption

		static byte[] Encrypt(byte[] plain, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();

				byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
				byte[] data = new byte[aes.IV.Length + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
				Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
				return data;
			}
		}

		static byte[] Decrypt(byte[] data, byte[] key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;

				// With AES's 128-bit block this is 16. PKCS7 always adds at least one block, so a
				// valid file is the IV plus one or more whole blocks: 48 bytes pass this check, 20
				// bytes fail it.
				int ivLength = aes.BlockSize / 8;
				if (data.Length < ivLength * 2 || data.Length % ivLength != 0)
				{
					throw new CryptographicException("not an encrypted save document");
				}

				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(data, 0, iv, 0, ivLength);
				return aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv, PaddingMode.PKCS7);
			}
		}

		#endregion
	}
}
