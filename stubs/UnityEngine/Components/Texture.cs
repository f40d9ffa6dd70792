// Stand-in for Unity's Texture and Texture2D: no pixels are kept; LoadImage reads the PNG/JPEG size, EncodeToPNG gives the loaded PNG back or a blank PNG of the texture's size.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		private byte[] m_Png;

		internal Texture2D() : this(2, 2)
		{
		}

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadSize(data, out w, out h))
				return false;
			m_Width = w;
			m_Height = h;
			m_Png = data[0] == 137 ? (byte[])data.Clone() : null;
			return true;
		}

		/// <summary>
		/// For an image that LoadImage took as PNG, this gives back those exact bytes. Otherwise it
		/// gives a PNG of the texture's size whose pixels are all zero, since no pixels are kept.
		/// Unity encodes the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			if (m_Png != null)
				return (byte[])m_Png.Clone();
			byte[] raw = new byte[(m_Width * 4 + 1) * m_Height];
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), m_Width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), m_Height);
			header[8] = 8;
			header[9] = 6;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8], tail = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(0), data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			s.Write(tail, 0, 4);
		}

		private static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d != null && d.Length >= 24 && d[0] == 137 && d[1] == 80 && d[2] == 78 && d[3] == 71)
			{
				w = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16));
				h = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20));
				return w > 0 && h > 0;
			}
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 8 < d.Length && d[i] == 0xFF)
			{
				byte marker = d[i + 1];
				if (marker == 0xFF || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
				{
					i += marker == 0xFF ? 1 : 2;
					continue;
				}
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
			return false;
		}
	}
}
