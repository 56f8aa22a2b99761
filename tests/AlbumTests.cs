using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AlbumTests : PhotoTest
{
	static readonly Color Red = new Color(1, 0, 0, 1), Green = new Color(0, 1, 0, 1), Blue = new Color(0, 0, 1, 1);
	static readonly Color[] Colors = { Red, Green, Blue };

	// Three photos taken a second apart: red, green, blue.
	static void TakePhotos()
	{
		foreach (var color in Colors)
		{
			var photo = new Texture2D(4, 4);
			photo.SetPixels(Enumerable.Repeat(color, 16).ToArray());
			Singleton<PhotoIOSystem>.Instance.SavePhoto(photo.EncodeToJPG(100), true);
			DateTimeEx.Now = DateTimeEx.Now.AddSeconds(1);
		}
	}

	// The scene file: sounds, the photo prefab (no check box shown), the detail view's three pages.
	static AlbumScene Open()
	{
		AlbumScene scene = null;
		Load("Album", root =>
		{
			scene = root.GetComponent<AlbumScene>();
			var lineUp = Get<LineUp>(scene, "lineUp");
			lineUp.transform.Find("photoPrefab").GetComponent<PhotoItem>().ChangeSelectMode(PhotoItem.Mode.Detail);
			var detail = Get<DetailView>(lineUp, "detailView");
			Set(detail, "detailViewItem", new[] { Add<DetailViewItem>(detail.gameObject, "left"), Add<DetailViewItem>(detail.gameObject, "center"), Add<DetailViewItem>(detail.gameObject, "right") });
			Sounds(root);
		});
		return scene;
	}

	static Color Shown(RawImage image) { return ((Texture2D)image.texture).GetPixels()[0]; }

	[Fact]
	public void TheAlbumShowsPhotosNewestFirstSwipesThroughThemAndDeletesOneOrSeveral()
	{
		Boot();
		TakePhotos();
		var paths = Save.SavedImageFilePathList.ToArray();
		var scene = Open();
		var lineUp = Get<LineUp>(scene, "lineUp");
		var items = lineUp.ItemList;
		Assert.Equal(paths.Reverse(), items.Select(i => i.RelativePath));
		Assert.Equal(Blue, Shown(items[0].PhotoRawImage));
		Assert.Equal(256, items[0].PhotoRawImage.texture.width);
		Assert.Contains("3", Showing());

		// The detail view shows the chosen photo with its neighbours; a swipe to the left moves to the older one.
		items[1].OnChosen();
		Player.Run(0.5f);
		var detail = Get<DetailView>(lineUp, "detailView");
		var pages = Get<DetailViewItem[]>(detail, "detailViewItem");
		Assert.Equal(new[] { Blue, Green, Red }, pages.Select(p => Shown(p.PhotoImage)));
		Assert.Contains("撮影日:" + File.GetCreationTime(DataPath + paths[1]).ToString("yyyy/MM/dd"), Showing());
		Get<RectTransform>(detail, "contentTransform").localPosition = new Vector3(-300f, 0f, 0f);
		detail.PointerUp();
		Assert.Equal(Red, Shown(pages[1].PhotoImage));

		// Delete the one shown, then select the newest one and delete it.
		detail.Dialog();
		Tap("はい");
		Assert.False(detail.gameObject.activeSelf);
		Assert.False(File.Exists(DataPath + paths[0]));
		Assert.Equal(new[] { paths[2], paths[1] }, items.Select(i => i.RelativePath));
		lineUp.OnGarbage();
		items[0].OnChosen();
		lineUp.Dialog();
		Tap("はい");
		Assert.Equal(new[] { paths[1] }, Save.SavedImageFilePathList);
		Assert.Single(items);
		Assert.Contains("1", Showing());
	}

	[Fact]
	public void AnUnlockedLetterOpensWithTheUsersNamesALockedOneStaysClosed()
	{
		Boot();
		Save.CharacterData.RelationLevel = 11;
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Function, LetterItem.LetterFromSei);
		Save.UserData.FamilyName = "佐藤";
		Save.UserData.Name = "ユウ";
		LetterItem[] letters = null;
		Load("Album", root =>
		{
			var tab = Get<AlbumTab>(root.GetComponent<AlbumScene>(), "tabList");
			letters = tab.letterItems = Enumerable.Range(0, 3).Select(i => Add<Button>(tab.gameObject, "letter").gameObject.AddComponent<LetterItem>()).ToArray();
			for (int i = 0; i < 3; i++)
			{
				letters[i].myIndex = i;
				letters[i].needRelationLevel = 11;
				letters[i].nameText.text = "<fname><name>さんへ";
			}
			letters[0].letterUI.letterBody = new[] { "", "", "<name>へ\r\nいつもありがとう" };
			Sounds(root);
		});

		// The heavy letter is not bought: it stays locked.
		Assert.Equal("？？？？？", letters[1].nameText.text);
		Assert.False(letters[1].GetComponent<Button>().interactable);
		Assert.True(letters[2].newNotification.activeSelf);
		letters[2].Open();
		Assert.Contains("佐藤ユウさんへ", Showing());
		Assert.Contains("ユウへ\nいつもありがとう", Showing());
		Assert.False(letters[2].newNotification.activeSelf);
		Restart();
		Assert.Equal(new[] { false, false, true }, Save.LetterOpenedFlagList);
	}

	[Fact]
	public void AReminiscenceReplaysTheEvolutionTalkAtItsLevelAndReturnsToTheAlbumALockedOneDoesNot()
	{
		Boot();
		Save.CharacterData.RelationLevel = Save.CharacterData.NowRelationLevel = 11;
		ReminiscenceItem[] items = null;
		Load("Album", root =>
		{
			var tab = Get<AlbumTab>(root.GetComponent<AlbumScene>(), "tabList");
			items = Enumerable.Range(0, 2).Select(i => Add<Button>(tab.gameObject, "reminiscence").gameObject.AddComponent<ReminiscenceItem>()).ToArray();
			items[0].nameText.text = "はじめての進化";
			items[0].needRelationLevel = 2;
			items[0].myIndex = 1;
			items[1].nameText.text = "最後の進化";
			items[1].needRelationLevel = 12;
			Sounds(root);
		});
		Assert.Equal("？？？？？", items[1].nameText.text);
		Assert.False(items[1].GetComponent<Button>().interactable);

		items[0].Open();
		Assert.Contains("はじめての進化\n\n回想を行ないますか？", Showing());
		Tap("はい");
		WaitLoaded();
		Assert.Equal("Reminiscence", Scene);
		Assert.Equal(1, Save.CharacterData.NowRelationLevel);
		Assert.Contains("はじめての進化", Showing());
		Player.Run(3f);
		Assert.Contains("あれ…なにか変わった気がする", Showing());

		// A tap ends the talk; the scene fades out and the album opens on the reminiscence tab, the level as it was.
		Resources.FindObjectsOfTypeAll<TalkController>().Single().OnSkip();
		Assert.True(Player.RunUntil(() => Scene == "Album"));
		WaitLoaded();
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);
		Assert.True(Get<Toggle>(GameObject.Find("Album").GetComponent<AlbumScene>(), "reminiscenceTab").isOn);
	}
}
