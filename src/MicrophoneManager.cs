/*
 * Reads the default microphone each frame and tells the character when a sound starts, as noise if
 * loud and as voice otherwise.
 */
using UnityEngine;

public class MicrophoneManager : MonoBehaviour {

	public MicrophoneManager (){}

	// 声とみなす音量と、物音とみなす音量
	private const float VoiceLevel = 0.05f;
	private const float NoiseLevel = 0.5f;
	private const int SampleCount = 256;

	[SerializeField]
	private Character character;

	private AudioClip clip;
	private float[] samples = new float[SampleCount];
	private bool detected;

	void Start() {
		// Records a looping one-second clip at 44.1 kHz that GetPosition indexes below.
		clip = Microphone.Start(null, true, 1, 44100);
	}

	void Update() {
		// Takes the newest 256 samples; this is skipped until that many exist and just after the
		// loop wraps.
		int position = Microphone.GetPosition(null) - SampleCount;
		if (position < 0) {
			return;
		}
		clip.GetData(samples, position);
		float level = 0f;
		foreach (var s in samples) {
			level = Mathf.Max(level, Mathf.Abs(s));
		}
		bool now = level >= VoiceLevel;
		// Fires only on the rising edge, so peaks of 0.1 then 0.2 give one voice call.
		if (now && !detected) {
			if (level >= NoiseLevel) {
				character.OnDetectedNoise();
			} else {
				character.OnDetectedVoive();
			}
		}
		detected = now;
	}

	void OnDestroy() {
		Microphone.End(null);
	}
}
