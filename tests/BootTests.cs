using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : AppTest
{
	[Fact]
	public void ANewInstallStartsTheTutorialAndAFinishedOneGoesHome()
	{
		Boot();
		Assert.Equal("Tutorial", Scene);

		// Marking the tutorial as ended and saving it is what makes the next start open Game
		// instead of Tutorial.
		Save.TutorialState = TutorialSystem.TutoState.End;
		SingletonMono<SaveSystem>.Instance.Save();
		Restart();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void WhatIsSavedIsReadBackAfterARestart()
	{
		Boot();
		Save.UserData.Name = "ユウ";
		// A time with hours and minutes checks that the whole value survives the save, not only
		// the date.
		Save.UserData.StudyChangeTime = new DateTime(2026, 12, 10, 21, 30, 0);
		Save.AlarmSettings.AlarmHour = 6;
		Save.ItemData.AddItem(ItemInfo.Item.ID.Coin, 120);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, 11001);
		Save.OptionData.BGMVolume = 0.25f;
		SingletonMono<SaveSystem>.Instance.Save();

		Restart();
		Assert.Equal("ユウ", Save.UserData.Name);
		Assert.Equal(new DateTime(2026, 12, 10, 21, 30, 0), Save.UserData.StudyChangeTime);
		Assert.Equal(6, Save.AlarmSettings.AlarmHour);
		Assert.Equal(120, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.True(Save.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, 11001));
		Assert.Equal(0.25f, Save.OptionData.BGMVolume);
	}

	[Fact]
	public void MovingToAScreenShowsTheLoadingUIIgnoresASecondRequestAndClosesTheDialog()
	{
		Boot();
		SingletonMono<DialogSystem>.Instance.Show("確認", "OK");
		SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Calendar");
		Assert.True(SingletonMono<LoadSystem>.Instance.IsLoadingUI);
		// This second request comes while the first is still loading and is ignored, so the scene
		// ends on Calendar.
		SingletonMono<SceneSystem>.Instance.Load(SceneSystem.Type.SCENE, "Memo");
		WaitLoaded();

		Assert.Equal("Calendar", Scene);
		Assert.False(SingletonMono<DialogSystem>.Instance.IsShowing);
		// Moving to another screen closes a dialog left open on the old one.
		Assert.DoesNotContain("確認", Showing());
		Assert.Null(GameObject.Find("Tutorial"));
	}
}
