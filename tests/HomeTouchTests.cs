/*
 * Drives the home screen's touch reactions through the shared home test base. Each test seeds the
 * save with User, opens home, and feeds gestures to CharaReaction or calls
 * ReactionManager.ShowAds. It then checks the spoken line, the shown texts and the saved counters.
 * The first test walks through reactions until the cool time starts. The others check the cool
 * time's ten-minute end and clearing it by a video, including the video failure, the clear limit
 * and the no-cool-time refusals.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTouchTests : HomeScreenTest
{
	/// <summary>
	/// Read fresh on each use, so a count captured before a touch can be compared with one after
	/// it.
	/// </summary>
	static int Coins { get { return Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin); } }
	static CharaReaction Reaction { get { return Part<CharaReaction>(); } }

	[Fact]
	public void TouchingAPartAnswersAndRewardsUntilTheCoolTime()
	{
		User();
		Home();

		Touch(Reaction.OnLongTap, "Head", 0.5f);
		// The first rewarded touch pays 1 to 3 coins, and a shown text carries that same amount
		// after a plus sign.
		Assert.InRange(Coins, 1, 3);
		Assert.Contains("+" + Coins, Showing());
		Player.Run(1);
		Assert.Equal("頭、ぽんぽんってしてくれるの好き", Says);
		// Sync counts reactions: 1 after the first, 5 after the fifth, and the refused touch at
		// the end leaves it at 5.
		Assert.Equal(1, Save.UserData.Sync);

		Touch(Reaction.OnFlick, "Body");
		Assert.Equal("わわっ、揺らさないで", Says);
		// The swipe is fed as both its calls on the same data, start then end, as one whole
		// gesture.
		Touch(d => { Reaction.OnSwipe(d); Reaction.OnSwipeEnd(d); }, "Arm");
		Assert.Equal("くるくる…目が回るよ", Says);
		Touch(Reaction.OnTap, "Head");
		Assert.Equal("はじめまして…じゃないよね。ユウのこと、もっと知りたいな", Says);
		Player.Run(4);
		Assert.Equal(1, Save.UserData.MainStory);

		// The fifth reaction gives the rest line, raises Relation to 1 and shows a 10:00
		// countdown, so five reactions start the cool time.
		Touch(Reaction.OnLongTap, "Head");
		Assert.Equal("ちょっと疲れちゃった。少し休憩するね", Says);
		Assert.Equal(1, Save.CharacterData.Relation);
		Assert.Contains("10:00", Showing());

		// During the cool time a touch only gets the refusal line, and the coins captured here
		// stay the same.
		int coins = Coins;
		Touch(Reaction.OnLongTap, "Head");
		Assert.Equal("今はちょっと休ませて…", Says);
		Assert.Equal(coins, Coins);
		Assert.Equal(5, Save.UserData.Sync);
	}

	[Fact]
	public void TheCoolTimeEndsTenMinutesAfterTheLastReaction()
	{
		// ReactionLimit 5 with ReactionMaxtime at now seeds a save already in its cool time.
		User(s => { s.UserData.ReactionLimit = 5; s.UserData.ReactionMaxtime = DateTimeEx.Now; });
		Home();

		// One second short of ten minutes the countdown shows 00:01 and touches are still refused;
		// one second later the frame resets ReactionLimit to 0.
		DateTimeEx.Now = DateTimeEx.Now.AddMinutes(9).AddSeconds(59);
		Player.Frame();
		Assert.Contains("00:01", Showing());
		Touch(Reaction.OnLongTap, "Head");
		Assert.Equal("今はちょっと休ませて…", Says);
		Assert.Equal(0, Coins);

		DateTimeEx.Now = DateTimeEx.Now.AddSeconds(1);
		Player.Frame();
		Assert.Equal(0, Save.UserData.ReactionLimit);
		Touch(Reaction.OnLongTap, "Head");
		Assert.Equal("頭、ぽんぽんってしてくれるの好き", Says);
		Assert.True(Coins > 0);
	}

	[Fact]
	public void AVideoClearsTheCoolTime()
	{
		User(s => { s.UserData.ReactionLimit = 5; s.UserData.ReactionMaxtime = DateTimeEx.Now; });
		Home();

		Part<ReactionManager>().ShowAds();
		Assert.Contains("動画視聴を行なうことで\nクールタイムを解除できます。\n\n本日あと３回まで\nキャッシュクリア可能。\n\nクールタイム\nあと10:00", Showing());
		Tap("動画視聴");
		Player.Run(1);
		Assert.Contains("キャッシュクリアにより、\nデータの蓄積準備が完了しました。\n\nクールタイムを終了します。", Showing());
		Assert.Equal(0, Save.UserData.ReactionLimit);
		// A cleared cool time sets ReactionLimit to 0 and spends one of the three daily clears, 3
		// down to 2.
		Assert.Equal(2, Save.UserData.CoolTimeLimit);

		Tap("閉じる");
		Touch(Reaction.OnLongTap, "Head");
		Assert.Equal("頭、ぽんぽんってしてくれるの好き", Says);
	}

	[Fact]
	public void NoVideoNoClearsLeftOrNoCoolTimeEachSaySo()
	{
		User(s => { s.UserData.ReactionLimit = 5; s.UserData.ReactionMaxtime = DateTimeEx.Now; });
		Home();
		var reaction = Part<ReactionManager>();

		// Both ad providers fail, so playback fails and neither ReactionLimit nor CoolTimeLimit
		// changes.
		Maio.Fail = true;
		UnityEngine.Advertisements.Advertisement.Fail = true;
		reaction.ShowAds();
		Tap("動画視聴");
		Player.Run(1);
		Assert.Contains("動画の再生に\n失敗しました。", Showing());
		Assert.Equal(5, Save.UserData.ReactionLimit);
		Assert.Equal(3, Save.UserData.CoolTimeLimit);
		Tap("OK");

		// With no clears left the dialog refuses before any video is offered.
		Save.UserData.CoolTimeLimit = 0;
		reaction.ShowAds();
		Assert.Contains("キャッシュクリア回数が\n上限に達しました。\n\n回数のリセットは、\n次回のハイタッチボーナス時に\n行なわれます。", Showing());
		Tap("閉じる");

		// With a clear left but ReactionLimit 0 there is no cool time, so the video button refuses
		// and CoolTimeLimit stays 1.
		Save.UserData.CoolTimeLimit = 1;
		Save.UserData.ReactionLimit = 0;
		reaction.ShowAds();
		Tap("動画視聴");
		Assert.Contains("クールタイム中のみ\nキャッシュクリアが行なえます。", Showing());
		Assert.Equal(1, Save.UserData.CoolTimeLimit);
	}
}
