// Stand-in for the user pictures the game's server hands out (Person loads them): a plain grey PNG.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Stubs.Server
{
	static class Placeholder
	{
		static uint[] crcTable;

		/// <summary>An 8-bit greyscale PNG of the given size.</summary>
		public static byte[] Png(int width, int height)
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[width + 1];	// filter byte 0, then the row
				for (int x = 1; x <= width; x++) row[x] = 0x80;
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, (uint)width);
			WriteInt(header, (uint)height);
			header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);	// depth 8, greyscale, deflate, no filter set, no interlace
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
			data.CopyTo(typeAndData, 4);
			WriteInt(s, (uint)data.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			WriteInt(s, Crc(typeAndData));
		}

		static void WriteInt(Stream s, uint v)
		{
			s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}

		static uint Crc(byte[] bytes)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
