/*
 * Shares text, hashtags and an image to a medium, reporting success through a callback.
 */
using System;

/// <summary>
/// 端末のSNS共有
/// </summary>
public interface IPlatformSNS
{
	void Share(SNSSystem.Media media, string text, string[] hashTag, string imagePath, Action<bool> endCallback);
}
