// Stand-in for Unity's textures, render textures and sprites (not the real engine): RGBA8 pixel buffers, ReadPixels from the active render texture and a real PNG encoder.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>Pixel layouts used by the game.</summary>
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	/// <summary>Base of all textures: a size in pixels.</summary>
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }

		// Pixels are kept as RGBA bytes, bottom row first (Unity's pixel order).
		internal static void ToBytes(Color c, byte[] dst, int offset)
		{
			dst[offset] = ToByte(c.r);
			dst[offset + 1] = ToByte(c.g);
			dst[offset + 2] = ToByte(c.b);
			dst[offset + 3] = ToByte(c.a);
		}

		static byte ToByte(float v)
		{
			if (float.IsNaN(v) || v <= 0f) return 0;
			if (v >= 1f) return 255;
			return (byte)Math.Round(v * 255f, MidpointRounding.AwayFromZero);
		}
	}

	/// <summary>A texture the CPU can read and write.</summary>
	public class Texture2D : Texture
	{
		readonly TextureFormat m_Format;
		internal byte[] m_Pixels;
		// What the graphics side last received through Apply.
		byte[] m_Uploaded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			if (width < 0 || height < 0)
				throw new ArgumentException("Texture2D size must not be negative: " + width + "x" + height);
			m_Width = width;
			m_Height = height;
			m_Format = textureFormat;
			m_Pixels = new byte[width * height * 4];
			if (!HasAlpha)
			{
				for (int i = 3; i < m_Pixels.Length; i += 4)
					m_Pixels[i] = 255;
			}
		}

		bool HasAlpha { get { return m_Format != TextureFormat.RGB24; } }

		/// <summary>Copies a rectangle of the active render texture (pixels, origin bottom-left) to (destX, destY) in this texture.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture src = RenderTexture.active;
			if (src == null)
			{
				Debug.LogError("ReadPixels: no RenderTexture is active; this stand-in keeps no screen pixels to read.");
				return;
			}
			int sx = (int)source.x, sy = (int)source.y;
			int w = (int)source.width, h = (int)source.height;
			if (sx < 0 || sy < 0 || sx + w > src.width || sy + h > src.height)
				Debug.LogError("ReadPixels: trying to read pixels out of bounds.");
			for (int row = 0; row < h; row++)
			{
				int fy = sy + row, ty = destY + row;
				if (fy < 0 || fy >= src.height || ty < 0 || ty >= m_Height)
					continue;
				for (int col = 0; col < w; col++)
				{
					int fx = sx + col, tx = destX + col;
					if (fx < 0 || fx >= src.width || tx < 0 || tx >= m_Width)
						continue;
					int from = (fy * src.width + fx) * 4;
					int to = (ty * m_Width + tx) * 4;
					m_Pixels[to] = src.m_Pixels[from];
					m_Pixels[to + 1] = src.m_Pixels[from + 1];
					m_Pixels[to + 2] = src.m_Pixels[from + 2];
					m_Pixels[to + 3] = HasAlpha ? src.m_Pixels[from + 3] : (byte)255;
				}
			}
		}

		/// <summary>Hands the current pixels to the graphics side.</summary>
		public void Apply()
		{
			m_Uploaded = (byte[])m_Pixels.Clone();
		}

		/// <summary>The pixels as a PNG file: 8-bit RGB for RGB24, 8-bit RGBA otherwise.</summary>
		public byte[] EncodeToPNG()
		{
			return Png.Encode(m_Width, m_Height, m_Pixels, HasAlpha);
		}

		protected internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.m_Pixels = (byte[])m_Pixels.Clone();
			t.m_Uploaded = m_Uploaded == null ? null : (byte[])m_Uploaded.Clone();
			return t;
		}
	}

	/// <summary>A texture a camera renders into.</summary>
	public class RenderTexture : Texture
	{
		static RenderTexture s_Active;
		internal byte[] m_Pixels;

		static RenderTexture()
		{
			Engine.OnReset += () => s_Active = null;
		}

		/// <summary>The render texture ReadPixels reads from (null = the screen).</summary>
		public static RenderTexture active
		{
			get { return s_Active; }
			set { s_Active = value; }
		}

		/// <summary>Bits of the depth buffer (0, 16 or 24).</summary>
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException("RenderTexture size must be positive: " + width + "x" + height);
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			m_Pixels = new byte[width * height * 4];
		}

		internal void Fill(Color c)
		{
			byte[] px = new byte[4];
			ToBytes(c, px, 0);
			for (int i = 0; i < m_Pixels.Length; i += 4)
				Buffer.BlockCopy(px, 0, m_Pixels, i, 4);
		}

		protected internal override Object CloneAsset()
		{
			RenderTexture t = (RenderTexture)base.CloneAsset();
			t.m_Pixels = (byte[])m_Pixels.Clone();
			return t;
		}
	}

	/// <summary>A rectangle of a texture to draw.</summary>
	public class Sprite : Object
	{
		/// <summary>The texture the sprite is cut from.</summary>
		public Texture2D texture { get; private set; }
		/// <summary>The sprite's rectangle in the texture, in pixels.</summary>
		public Rect rect { get; private set; }
		/// <summary>The pivot in pixels from the rectangle's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }

		/// <summary>A sprite of texture's rect; pivot is given normalised (0..1) over the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null)
			{
				Debug.LogError("Sprite.Create: texture is null.");
				return null;
			}
			if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
			{
				Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture: the rect lies outside it.");
				return null;
			}
			Sprite s = new Sprite();
			s.name = texture.name;
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return s;
		}
	}

	/// <summary>Writes PNG files (8-bit RGB or RGBA, no filtering, zlib data, CRC-32 per chunk).</summary>
	static class Png
	{
		static readonly uint[] s_CrcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		internal static uint Crc32(byte[] data, int offset, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
				c = s_CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		// rgba: width*height*4 bytes, bottom row first. PNG rows run top to bottom.
		internal static byte[] Encode(int width, int height, byte[] rgba, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			int stride = width * channels;
			byte[] raw = new byte[(stride + 1) * height];
			int o = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[o++] = 0; // filter: none
				for (int x = 0; x < width; x++)
				{
					int p = (y * width + x) * 4;
					raw[o++] = rgba[p];
					raw[o++] = rgba[p + 1];
					raw[o++] = rgba[p + 2];
					if (alpha)
						raw[o++] = rgba[p + 3];
				}
			}

			byte[] compressed;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
					z.Write(raw, 0, raw.Length);
				compressed = ms.ToArray();
			}

			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				byte[] ihdr = new byte[13];
				WriteBE(ihdr, 0, (uint)width);
				WriteBE(ihdr, 4, (uint)height);
				ihdr[8] = 8;                          // bit depth
				ihdr[9] = (byte)(alpha ? 6 : 2);      // colour type: RGBA or RGB
				ihdr[10] = 0;                         // deflate
				ihdr[11] = 0;                         // adaptive filtering
				ihdr[12] = 0;                         // no interlace
				WriteChunk(png, "IHDR", ihdr);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[8 + data.Length + 4];
			WriteBE(buf, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				buf[4 + i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, buf, 8, data.Length);
			WriteBE(buf, 8 + data.Length, Crc32(buf, 4, 4 + data.Length));
			s.Write(buf, 0, buf.Length);
		}

		static void WriteBE(byte[] b, int offset, uint v)
		{
			b[offset] = (byte)(v >> 24);
			b[offset + 1] = (byte)(v >> 16);
			b[offset + 2] = (byte)(v >> 8);
			b[offset + 3] = (byte)v;
		}
	}
}
