// Stand-in for UnityEngine.Audio: a mixer keeps the values of its exposed parameters; a group belongs to a mixer.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		internal AudioMixer() { }
		internal AudioMixer(string name) { this.name = name; }

		public bool SetFloat(string name, float value) { values[name] = value; return true; }
	}

	public class AudioMixerGroup : Object
	{
		readonly AudioMixer mixer;

		internal AudioMixerGroup() { mixer = new AudioMixer("AudioMixer"); }
		internal AudioMixerGroup(string name, AudioMixer mixer) { this.name = name; this.mixer = mixer; }

		public AudioMixer audioMixer { get { return mixer; } }
	}
}
