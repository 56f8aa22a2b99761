using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Reward videos (AdsSystem.Show) from the home screen's video lottery dialog: the ad SDKs play a blank ad, or fail.
/// </summary>
public class AdsTests : AppTest
{
	/// <summary>
	/// The counts of item ids 0 to 4 together, so any reward from the video would raise it above
	/// zero.
	/// </summary>
	static int Items { get { return Enumerable.Range(0, 5).Sum(i => Save.ItemData.GetItemCount((ItemInfo.Item.ID)i)); } }
	static bool BgmPlaying { get { return Get<AudioSource>(SingletonMono<SoundSystem>.Instance, "bgmSource").isPlaying; } }

	static void Watch()
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Load("Game");
		SingletonMono<SoundSystem>.Instance.PlayBgm(SoundInfo.BgmTag.Tag.Turing_aquarium, 1f);
		Resources.FindObjectsOfTypeAll<DialogUIVideoAds>().Single().OnVideoDialog();
		Assert.Contains("動画を視聴すると\nくじを1回引けます。", Showing());
		Tap("動画視聴");
		Player.Frame();
	}

	[Fact]
	public void AVideoThatFailsShowsTheErrorAndGrantsNothing()
	{
		Maio.Fail = true;
		Advertisement.Fail = true;
		Watch();
		Assert.Contains("動画の再生に\n失敗しました。", Showing());
		Assert.Equal(0, Items);
		// The BGM started in Watch still plays after the failed ad.
		Assert.True(BgmPlaying);
	}
}
