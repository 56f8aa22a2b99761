/*
 * Singleton entry point for sharing. On Awake, only the surviving instance creates an Android
 * backend. Share hands requests to that backend and collects the caller's callback, and OnEnd
 * fires the collected callbacks once and then clears them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SNSSystem : SingletonMono<SNSSystem>
{
	public enum Media
	{
		Line,
		Twitter,
		Facebook,
	}

	public delegate void EndCallback (bool success);

	private IPlatformSNS platform = null;

	private EndCallback endCallback;

	[SerializeField]
	private Image overlay;

	public SNSSystem ()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();

		// Duplicate instances keep platform null, so their Share reports false right away.
		if (Instance == this) {
			platform = new AndroidSNS ();
		}
	}

	public void Share (Media media, string text, string[] hashTag, string imagePath, EndCallback endCallback)
	{
		if (platform != null) {
			// Callbacks are chained with +=, so every caller waiting when OnEnd runs is notified
			// with the same result.
			this.endCallback += endCallback;

			// プラットフォームにシェアを依頼
			platform.Share (media, text, hashTag, imagePath, OnEnd);
		} else {
			endCallback (false);
		}
	}

	private void OnEnd (bool success)
	{
		// The chain is copied and cleared before it is invoked, so a callback that starts another
		// share registers on an empty chain.
		EndCallback switchCallback = endCallback;
		endCallback = null;

		if (switchCallback != null) {
			switchCallback (success);
		}
	}

	/// <summary>
	/// Puts each tag on its own line without adding any prefix. "Hi" with ["#a", "#b"] gives
	/// "Hi\n#a\n#b", empty text gives "#a\n#b", and null or empty tags return the text unchanged.
	/// </summary>
	public static string CombineHashTags (string text, string[] hashTags)
	{
		if (hashTags == null || hashTags.Length == 0) {
			return text;
		}


		// empty
		if (string.IsNullOrEmpty (text)) {
			text = hashTags [0];
		} else {
			text = text + "\n" + hashTags [0];
		}

		for (int i = 1; i < hashTags.Length; i++) {
			text = text + "\n" + hashTags [i];
		}

		return text;
	}
}
