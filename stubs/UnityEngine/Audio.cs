// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard. A clip is blank (length 0), so a source that
// plays it without loop stops at the next frame; a looping one plays until Stop. Each source sends to a mixer group.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip() { }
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
