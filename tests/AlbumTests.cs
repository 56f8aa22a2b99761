using System.IO;
using System.Linq;
using System.Reflection;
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

	// The scene file: sounds, the photo prefab (no check box shown), the detail view (closed) with its three pages, the
	// pages' animator beside it, the letter page with its letters, two reminiscences (the second locked), the back buttons.
	internal static void Wire(GameObject root)
	{
		var scene = root.GetComponent<AlbumScene>();
		var lineUp = Get<LineUp>(scene, "lineUp");
		lineUp.transform.Find("photoPrefab").GetComponent<PhotoItem>().ChangeSelectMode(PhotoItem.Mode.Detail);
		var detail = Get<DetailView>(lineUp, "detailView");
		Set(detail, "detailViewItem", new[] { Add<DetailViewItem>(detail.gameObject, "left"), Add<DetailViewItem>(detail.gameObject, "center"), Add<DetailViewItem>(detail.gameObject, "right") });
		detail.gameObject.SetActive(false);
		var tween = Get<AlbumUITweenManager>(lineUp, "UITweenManager");
		tween.transform.SetParent(root.transform, false);
		var page = tween.letterUI;
		var letterUI = Add<LetterUI>(page.gameObject, "letter");
		letterUI.letterBody = new[] { "", "", "<name>へ\r\nいつもありがとう" };
		var tab = Get<AlbumTab>(scene, "tabList");
		tab.letterItems = Enumerable.Range(0, 3).Select(i => Add<Button>(tab.gameObject, "letter").gameObject.AddComponent<LetterItem>()).ToArray();
		for (int i = 0; i < 3; i++)
		{
			tab.letterItems[i].myIndex = i;
			tab.letterItems[i].needRelationLevel = 11;
			tab.letterItems[i].nameText.text = "<fname><name>さんへ";
		}
		var items = Enumerable.Range(0, 2).Select(i => Add<Button>(tab.gameObject, "reminiscence").gameObject.AddComponent<ReminiscenceItem>()).ToArray();
		items[0].nameText.text = "はじめての進化";
		items[0].needRelationLevel = 2;
		items[0].myIndex = 1;
		items[1].nameText.text = "最後の進化";
		items[1].needRelationLevel = 12;
		Sounds(root);
		SceneFiles.Back(Get<GameObject>(scene, "backObject"), scene.OnChangeScene);
		SceneFiles.Back(Get<GameObject>(detail, "backObject"), detail.Disable);
		SceneFiles.Back(Get<GameObject>(letterUI, "backObject"), letterUI.Close);
		// The letter page lies a screen to the right until it slides in: its back button is not over the album's.
		page.position += new Vector3(Screen.width, 0f, 0f);
	}

	// The reminiscence's scene file: its back button's image.
	internal static void Reminiscence(GameObject root)
	{
		var scene = root.GetComponent<ReminiscenceScene>();
		SceneFiles.Back(Get<GameObject>(scene, "backObject"), scene.OnBack);
	}

	/// <summary>Each empty sound list of the object's components gets three sounds.</summary>
	static void Sounds(GameObject go)
	{
		foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.FieldType == typeof(SoundSe[]) && ((SoundSe[])f.GetValue(c)).Length == 0)
				{
					f.SetValue(c, new[] { Add<SoundSe>(c.gameObject, "se"), Add<SoundSe>(c.gameObject, "se"), Add<SoundSe>(c.gameObject, "se") });
				}
			}
		}
	}

	/// <summary>Home's menu opens the album.</summary>
	static AlbumScene Open()
	{
		Tap("アルバム");
		WaitLoaded();
		Assert.DoesNotContain("続ける", Showing());
		return GameObject.Find("Album").GetComponent<AlbumScene>();
	}

	static Color Shown(RawImage image) { return ((Texture2D)image.texture).GetPixels()[0]; }

	[Fact]
	public void TheAlbumShowsPhotosNewestFirstSwipesThroughThemAndDeletesOneOrSeveral()
	{
		Home(12);
		TakePhotos();
		var camera = OpenCamera();
		camera.OnShutter();
		Player.Run(0.2f);
		camera.SavePhoto();
		Tap("OK");
		camera.OnClickAlbumButton();
		WaitLoaded();
		var paths = Save.SavedImageFilePathList.ToArray();
		var scene = GameObject.Find("Album").GetComponent<AlbumScene>();
		var lineUp = Get<LineUp>(scene, "lineUp");
		var items = lineUp.ItemList;
		Assert.Equal(paths.Reverse(), items.Select(i => i.RelativePath));
		Assert.Equal(Color.black, Shown(items[0].PhotoRawImage));
		Assert.Equal(Blue, Shown(items[1].PhotoRawImage));
		Assert.Equal(256, items[0].PhotoRawImage.texture.width);
		Assert.Contains("4", Showing());

		// The detail view shows the chosen photo with its neighbours; a swipe to the left moves to the older one.
		items[2].OnChosen();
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
		Assert.Equal(new[] { paths[3], paths[2], paths[1] }, items.Select(i => i.RelativePath));
		lineUp.OnGarbage();
		items[0].OnChosen();
		lineUp.Dialog();
		Tap("はい");
		Assert.Equal(new[] { paths[1], paths[2] }, Save.SavedImageFilePathList);
		Assert.Equal(2, items.Count);
		Assert.Contains("2", Showing());

		// The back key closes the detail view, then goes home.
		items[0].OnChosen();
		Player.Run(0.5f);
		BackKey();
		Assert.False(detail.gameObject.activeSelf);
		WaitLoaded();
		Assert.Equal("Album", Scene);
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void AnUnlockedLetterOpensWithTheUsersNamesALockedOneStaysClosed()
	{
		Home(12);
		Save.CharacterData.RelationLevel = 11;
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Function, LetterItem.LetterFromSei);
		Save.UserData.FamilyName = "佐藤";
		var scene = Open();
		var tab = Get<AlbumTab>(scene, "tabList");
		var letters = tab.letterItems;

		// The heavy letter is not bought: it stays locked.
		Assert.Equal("？？？？？", letters[1].nameText.text);
		Assert.False(letters[1].GetComponent<Button>().interactable);
		Assert.True(letters[2].newNotification.activeSelf);
		letters[2].Open();
		Assert.Contains("佐藤ユウさんへ", Showing());
		Assert.Contains("ユウへ\nいつもありがとう", Showing());
		Assert.False(letters[2].newNotification.activeSelf);

		// The back key closes the letter (its page slides out); the back button goes home.
		Player.Run(0.5f);
		BackKey();
		Player.Run(0.5f);
		Assert.Equal(Screen.width, letters[2].letterUI.UITweenManager.letterUI.anchoredPosition.x);
		WaitLoaded();
		Assert.Equal("Album", Scene);
		Click(Get<GameObject>(scene, "backObject"));
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Restart();
		Assert.Equal(new[] { false, false, true }, Save.LetterOpenedFlagList);
	}

	[Fact]
	public void AReminiscenceReplaysTheEvolutionTalkAtItsLevelAndReturnsToTheAlbumALockedOneDoesNot()
	{
		Home(12);
		Save.CharacterData.RelationLevel = Save.CharacterData.NowRelationLevel = 11;
		var items = Get<AlbumTab>(Open(), "tabList").GetComponentsInChildren<ReminiscenceItem>();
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
		var scene = GameObject.Find("Album").GetComponent<AlbumScene>();
		Assert.True(Get<Toggle>(scene, "reminiscenceTab").isOn);

		// The back key leaves a reminiscence at once, the same way.
		Get<AlbumTab>(scene, "tabList").GetComponentsInChildren<ReminiscenceItem>()[0].Open();
		Tap("はい");
		WaitLoaded();
		BackKey();
		WaitLoaded();
		Assert.Equal("Album", Scene);
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);
	}
}
