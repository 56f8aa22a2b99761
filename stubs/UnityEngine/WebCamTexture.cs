// Stand-in for UnityEngine.WebCamTexture and WebCamDevice (the phone's cameras are the devices the host sets; none by
// default).
namespace UnityEngine
{
	public struct WebCamDevice
	{
		public string name;
	}

	public class WebCamTexture : Texture
	{
		/// <summary>The phone's cameras, which the host sets: none by default.</summary>
		public static WebCamDevice[] devices = new WebCamDevice[0];

		readonly int requestedWidth, requestedHeight;
		bool playing;

		public string deviceName;
		/// <summary>How far the camera image is turned, in degrees clockwise; the host may set it.</summary>
		public int videoRotationAngle;

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			this.deviceName = deviceName;
			this.requestedWidth = requestedWidth;
			this.requestedHeight = requestedHeight;
		}

		// The camera gives the size it was asked for.
		public new int width { get { return requestedWidth; } }
		public new int height { get { return requestedHeight; } }
		public bool isPlaying { get { return playing && !destroyed; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		internal static void Reset() { devices = new WebCamDevice[0]; }
	}
}
