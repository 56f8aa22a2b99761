/*
 * Reveals a TextMeshPro text one character at a time. Begin resets the count and starts playing.
 * Each Update then advances a fractional count at a rate taken from the saved text speed option.
 * Skip jumps to the end, and Clear stops the reveal and hides the text. The count is kept as a
 * float so slow rates still build up across frames. maxVisibleCharacters is that count rounded up.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 文字送り.
/// テキストを一文字ずつ表示します（速さはオプションのテキスト速度）
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class Escapement : MonoBehaviour
{
	// 1秒に表示する文字数（最低と最高）
	private const float MinCharPerSecond = 5f;
	private const float MaxCharPerSecond = 60f;

	private TMP_Text text;
	private float nowCharCount;
	private bool isPlaying;

	/// <summary>
	/// 表示している文字数
	/// </summary>
	public float NowCharCount { get { return nowCharCount; } }

	/// <summary>
	/// 全部表示したか
	/// </summary>
	public bool IsFullShow { get { return nowCharCount >= text.textInfo.characterCount; } }

	private void Awake()
	{
		text = GetComponent<TMP_Text>();
	}

	private void Update()
	{
		if (isPlaying && !IsFullShow)
		{
			float speed = SingletonMono<SaveSystem>.Instance.SaveData.OptionData.TextSpeed;
			// Lerp maps speed 0..1 to 5..60 characters per second; for example, speed 0.5 gives
			// 32.5, about 0.54 characters per frame at 60 fps, and the Min stops the count at the
			// text's length.
			nowCharCount = Mathf.Min(nowCharCount + Mathf.Lerp(MinCharPerSecond, MaxCharPerSecond, speed) * Time.deltaTime, text.textInfo.characterCount);
			text.maxVisibleCharacters = Mathf.CeilToInt(nowCharCount);
		}
	}

	public void Begin()
	{
		nowCharCount = 0f;
		isPlaying = true;
		text.maxVisibleCharacters = 0;
	}

	public void Clear()
	{
		nowCharCount = 0f;
		isPlaying = false;
		text.maxVisibleCharacters = 0;
	}

	/// <summary>
	/// 最後まで表示する.表示途中だったらtrue
	/// </summary>
	public bool Skip()
	{
		if (IsFullShow)
		{
			return false;
		}
		nowCharCount = text.textInfo.characterCount;
		text.maxVisibleCharacters = text.textInfo.characterCount;
		return true;
	}
}
