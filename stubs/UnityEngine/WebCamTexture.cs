// Stand-in for UnityEngine.WebCamTexture and WebCamDevice (the phone's cameras are the devices the host sets; none by
// default). As in Unity, the size is a 16x16 placeholder until the first frame has come, a frame after Play.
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
		int playFrame = -1;

		public string deviceName;
		/// <summary>How far the camera image is turned, in degrees clockwise; the host may set it.</summary>
		public int videoRotationAngle;

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			this.deviceName = deviceName;
			this.requestedWidth = requestedWidth;
			this.requestedHeight = requestedHeight;
		}

		// A phone's camera has no square picture: asked for a square, it gives a 4:3 one as wide.
		public new int width { get { return FrameCame ? requestedWidth : 16; } }
		/// <summary>
		/// Unity reports the size the camera picked; here 640x640 requested reads 640x480.
		/// </summary>
		public new int height { get { return FrameCame ? requestedHeight * 3 / 4 : 16; } }
		public bool isPlaying { get { return playing && !destroyed; } }
		bool FrameCame { get { return playFrame >= 0 && Time.frameCount > playFrame; } }

		public void Play() { playing = true; if (playFrame < 0) playFrame = Time.frameCount; }
		public void Stop() { playing = false; }

		internal static void Reset() { devices = new WebCamDevice[0]; }
	}
}
