/*
 * Plays talks through the home screen's TalkManager. The tests check typing speed, choices, the
 * voice clip, the model's animator values, the automatic end and cancellation. The Talk and Model
 * accessors look the parts up on each read.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static CharaInfo.Talk;

/// <summary>
/// H12 talk: typewriter text at the option's speed, voice, motion, choices, manual or automatic advance.
/// </summary>
public class TalkTests : HomeScreenTest
{
	static TalkManager Talk { get { return Part<TalkManager>(); } }
	static Animator Model { get { return Part<CharacterLoader>().Linker.Animator; } }

	[Fact]
	public void ALineTypesOutAtTheOptionSpeedOffersItsChoicesAndWaitsForATapWhenManual()
	{
		Home(12);
		TapTalk();
		Save.OptionData.TextSpeed = 0f;
		bool ended = false;
		Assert.True(Talk.Play(Identifier.SetAlarm, 3, true, () => ended = true));
		Player.Run(0.5f);
		Assert.Equal("もう寝る？", Says);
		// Even at text speed 0, the text types out gradually: after 0.5 s, one to four characters
		// show.
		Assert.InRange(Part<Escapement>().NowCharCount, 1f, 4f);
		Assert.True(Model.GetBool("IsTalk"));

		Player.Run(2f);
		Assert.Contains("まだ起きてる", Showing());
		Choose("寝る");
		Assert.Equal("うん、おやすみの準備をしよう", Says);
		Assert.DoesNotContain("まだ起きてる", Showing());
		// In manual mode, ten seconds pass without the talk ending. Only the tap ends it and runs
		// the callback.
		Player.Run(10f);
		Assert.True(Part<TalkController>().IsTalk);
		Assert.False(ended);

		TapTalk();
		Assert.False(Part<TalkController>().IsTalk);
		Assert.True(ended);
		Assert.False(Model.GetBool("IsTalk"));
	}

	[Fact]
	public void WithAutomaticTextALineWithVoiceAndMotionEndsByItself()
	{
		Home(12);
		TapTalk();
		Save.OptionData.TextManual = false;
		bool ended = false;
		Talk.Play(Identifier.Awake, 0, false, () => ended = true);
		Assert.Equal("ユウ、起きたの？", Says);
		Assert.Equal(3, Model.GetInteger("SelectNo"));
		Assert.EndsWith("s_21_0_0", Get<AudioSource>(Talk, "audioSource").clip.name);
		Player.Run(0.5f);
		Assert.True(Part<TalkController>().IsTalk);

		Player.Run(2f);
		Assert.False(Part<TalkController>().IsTalk);
		Assert.True(ended);
	}

	[Fact]
	public void ANewTalkCancelsAPendingChoiceAndASuppressedTalkEndsAtOnce()
	{
		Home(12);
		TapTalk();
		Talk.Play(Identifier.SetAlarm, 3);
		Player.Run(2f);
		Assert.Contains("まだ起きてる", Showing());
		// Starting another talk closes the pending choices.
		Talk.Play(Identifier.Normal, 0);
		ChoicesClosed();
		Assert.DoesNotContain("まだ起きてる", Showing());

		bool ended = false;
		Talk.SetSuppressTalkFlag(true);
		// With the suppress flag set, Play returns false but still calls the end callback at once.
		Assert.False(Talk.Play(Identifier.Normal, 0, false, () => ended = true));
		Assert.True(ended);
	}
}
