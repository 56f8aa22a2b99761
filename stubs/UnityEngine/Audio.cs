// Stand-in for UnityEngine.AudioSource, AudioClip and Microphone: nothing is heard. A clip is blank (length 0), so a
// source that plays it without loop stops at the next frame; a looping one plays until Stop, and its output is silence.
// Each source sends to a mixer group. The microphone records what the host says with Microphone.Hear(samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float[] samples = new float[0];
		internal AudioClip() { }

		public bool GetData(float[] data, int offsetSamples)
		{
			for (int i = 0; i < data.Length; i++) data[i] = samples.Length > 0 ? samples[(offsetSamples + i) % samples.Length] : 0f;
			return samples.Length > 0;
		}
	}

	public static class Microphone
	{
		static AudioClip recording;
		static int position;

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = new AudioClip { samples = new float[lengthSec * frequency], name = "Microphone" };
			position = 0;
			return recording;
		}
		public static void End(string deviceName) { recording = null; }
		public static int GetPosition(string deviceName) { return recording == null ? 0 : position; }

		/// <summary>The host: what the phone's microphone hears next.</summary>
		public static void Hear(float[] sound)
		{
			if (recording == null) return;
			foreach (var s in sound) recording.samples[position++ % recording.samples.Length] = s;
			position %= recording.samples.Length;
		}

		internal static void Reset() { recording = null; position = 0; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		int playFrame;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		// What the scene would have wired: a group of the app's mixer.
		public Audio.AudioMixerGroup outputAudioMixerGroup = new Audio.AudioMixerGroup("Master", new Audio.AudioMixer("AudioMixer"));

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && isActiveAndEnabled && (loop || Time.frameCount == playFrame); }
		}

		public void Play() { playing = true; paused = false; playFrame = Time.frameCount; }
		public void GetOutputData(float[] samples, int channel) { System.Array.Clear(samples, 0, samples.Length); }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing) paused = true; }
		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			playFrame = Time.frameCount;
		}
	}
}
