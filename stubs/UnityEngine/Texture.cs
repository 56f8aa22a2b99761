// Stand-in for UnityEngine.Texture, Texture2D and Sprite: a Texture2D keeps a real pixel array. There is no image
// library here, so EncodeToJPG writes a plain self-made format (the magic "UTEX", width, height, then RGBA bytes,
// bottom row first; a JPG keeps no alpha) and LoadImage reads back only that format.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }

	public class Texture : Object
	{
		internal int widthValue, heightValue;
		protected Texture() { }

		public virtual int width { get { return widthValue; } set { widthValue = value; } }
		public virtual int height { get { return heightValue; } set { heightValue = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		static readonly byte[] Magic = { (byte)'U', (byte)'T', (byte)'E', (byte)'X' };
		Color[] pixels = new Color[0];

		// A blank art asset.
		internal Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Reinitialize(width, height); }

		public bool Reinitialize(int width, int height)
		{
			widthValue = width;
			heightValue = height;
			pixels = new Color[width * height];
			return true;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Uploads to the graphics card in Unity: nothing to do here.
		public void Apply() { }

		// Reads the screen; nothing is drawn here, so the screen is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = Math.Max(destY, 0); y < Math.Min(destY + h, heightValue); y++)
			{
				for (int x = Math.Max(destX, 0); x < Math.Min(destX + w, widthValue); x++) pixels[y * widthValue + x] = Color.black;
			}
		}

		public byte[] EncodeToJPG(int quality)
		{
			var data = new byte[12 + pixels.Length * 4];
			Magic.CopyTo(data, 0);
			BitConverter.GetBytes(widthValue).CopyTo(data, 4);
			BitConverter.GetBytes(heightValue).CopyTo(data, 8);
			for (int i = 0, o = 12; i < pixels.Length; i++, o += 4)
			{
				data[o] = ToByte(pixels[i].r); data[o + 1] = ToByte(pixels[i].g); data[o + 2] = ToByte(pixels[i].b); data[o + 3] = 255;
			}
			return data;
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 12) return false;
			for (int i = 0; i < Magic.Length; i++) if (data[i] != Magic[i]) return false;
			int w = BitConverter.ToInt32(data, 4), h = BitConverter.ToInt32(data, 8);
			if (w < 0 || h < 0 || data.Length != 12 + (long)w * h * 4) return false;
			Reinitialize(w, h);
			for (int i = 0, o = 12; i < pixels.Length; i++, o += 4)
			{
				pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f);
			}
			return true;
		}

		static byte ToByte(float v) { return (byte)(v <= 0f ? 0 : v >= 1f ? 255 : (int)Math.Round(v * 255f, MidpointRounding.ToEven)); }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { }
	}
}
