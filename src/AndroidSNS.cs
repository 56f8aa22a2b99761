/*
 * Bridges share requests to a Java-side SNS class through the AndroidAdapter call helpers. Each
 * media value maps to its own named Java method, and that method's boolean result is handed
 * straight to the caller's callback.
 */
using System;
using UnityEngine;

public class AndroidSNS : AndroidAdapter, IPlatformSNS
{
	private AndroidAdapter adapter;

	public AndroidSNS ()
	{
		// コンストラクタ
		Initialize ("jp.jalratia.makessei.sns.SNS");
		this.CallMethod ("Initialize", AndroidSystem.Instance.Activity);
	}


	public void Share (SNSSystem.Media media, string text, string[] hashTag, string imagePath, Action<bool> endCallback)
	{
		bool isSuccess = false;

		text = SNSSystem.CombineHashTags (text, hashTag);
		switch (media) {
		case SNSSystem.Media.Twitter:
			{
				// Any media without a case leaves isSuccess false. The callback runs exactly once,
				// after the Java call has returned.
				CallMethod<bool> ("ShareTwitter", ref isSuccess, text, imagePath);
				break;
			}
		case SNSSystem.Media.Line:
			CallMethod<bool> ("ShareLine", ref isSuccess, text, imagePath);
			break;
		case SNSSystem.Media.Facebook:
			CallMethod<bool> ("ShareFacebook", ref isSuccess, text, imagePath);
			break;
		default:
			break;
		}

		endCallback (isSuccess);
	}
}
