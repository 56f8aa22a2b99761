/*
 * Opens the character's mouth according to the voice's loudness each frame.
 */
using UnityEngine;

/// <summary>
/// ボイスの音量で口を動かす
/// </summary>
public class VoiceLipSync : MonoBehaviour
{
	private const int SampleCount = 256;

	[SerializeField]
	private AudioSource voice;

	private float[] samples = new float[SampleCount];

	public CharaLip CharaLip { private get; set; }

	private void Update()
	{
		voice.GetOutputData(samples, 0);
		float sum = 0f;
		foreach (var s in samples)
		{
			sum += s * s;
		}
		// The RMS of the 256 samples is multiplied by ten and clamped: an RMS of 0.05 gives 0.5,
		// and 0.1 or more gives 1. CharaLip must be set before the first Update.
		CharaLip.Talk(CharaLip.OpenType.Voice, Mathf.Clamp01(Mathf.Sqrt(sum / SampleCount) * 10f));
	}
}
