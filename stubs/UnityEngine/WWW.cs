// Stand-in for UnityEngine.WWW, for local files only: "file://" URLs and plain paths are read at once (isDone at once);
// anything else (no network) gives no bytes. A sound file gives a blank AudioClip; an image file loads into a Texture2D.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly string path;
		byte[] data;

		public WWW(string url)
		{
			if (url.StartsWith("file://")) path = url.Substring("file://".Length);
			else if (!url.Contains("://")) path = url;
			data = path != null && File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		}

		/// <summary>
		/// Always true here; Unity's turns true when the download ends.
		/// </summary>
		public bool isDone { get { return true; } }
		public byte[] bytes { get { return data; } }

		// Replaces the texture's contents with the image read (the stand-in's own image format).
		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(data); }

		public AudioClip GetAudioClip() { return new AudioClip { name = Path.GetFileNameWithoutExtension(path ?? "") }; }

		public void Dispose() { data = new byte[0]; }
	}
}
