// Stand-in for TextureScale, the Unity community wiki script that resizes a Texture2D in place (here bilinear only).
using UnityEngine;

public static class TextureScale
{
	/// <summary>Resizes the texture to newWidth x newHeight, each new pixel mixed from the four nearest old ones.</summary>
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] old = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var pixels = new Color[newWidth * newHeight];
		if (old.Length > 0)
		{
			float ratioX = (float)(w - 1) / Mathf.Max(newWidth - 1, 1), ratioY = (float)(h - 1) / Mathf.Max(newHeight - 1, 1);
			for (int y = 0; y < newHeight; y++)
			{
				int y0 = (int)(y * ratioY), y1 = Mathf.Min(y0 + 1, h - 1);
				float fy = y * ratioY - y0;
				for (int x = 0; x < newWidth; x++)
				{
					int x0 = (int)(x * ratioX), x1 = Mathf.Min(x0 + 1, w - 1);
					float fx = x * ratioX - x0;
					Color bottom = Color.Lerp(old[y0 * w + x0], old[y0 * w + x1], fx);
					Color top = Color.Lerp(old[y1 * w + x0], old[y1 * w + x1], fx);
					pixels[y * newWidth + x] = Color.Lerp(bottom, top, fy);
				}
			}
		}
		tex.Reinitialize(newWidth, newHeight);
		tex.SetPixels(pixels);
		tex.Apply();
	}
}
