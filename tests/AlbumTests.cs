using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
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

	// The scene file: sounds, the photo prefab (no check box shown), the detail view (closed) with its three pages and
	// its delete button, the pages' animator beside it, the tabs (a toggle each in one group, the album's on) turning
	// their pages in and recolouring the bar, the photo list's select, cancel and delete buttons (on the photo tab
	// only), the letter page, the letters and reminiscences on their pages opening at a tap, the back buttons.
	internal static void Wire(GameObject root)
	{
		var scene = root.GetComponent<AlbumScene>();
		var lineUp = Get<LineUp>(scene, "lineUp");
		lineUp.transform.Find("photoPrefab").GetComponent<PhotoItem>().ChangeSelectMode(PhotoItem.Mode.Detail);
		var detail = Get<DetailView>(lineUp, "detailView");
		Set(detail, "detailViewItem", new[] { Add<DetailViewItem>(detail.gameObject, "left"), Add<DetailViewItem>(detail.gameObject, "center"), Add<DetailViewItem>(detail.gameObject, "right") });
		Add<Button>(detail.gameObject, "deleteButton").onClick.AddListener(detail.Dialog);
		detail.gameObject.SetActive(false);
		var tween = Get<AlbumUITweenManager>(lineUp, "UITweenManager");
		tween.transform.SetParent(root.transform, false);
		var tab = Get<AlbumTab>(scene, "tabList");
		var tabs = Add<ToggleGroup>(tab.gameObject, "tabs");
		var toggles = new[] { tab.albumTab, tab.reminiscenceTab, tab.letterTab };
		tab.albumTab.isOn = true;
		for (int i = 0; i < 3; i++)
		{
			int no = i;
			toggles[i].group = tabs;
			toggles[i].onValueChanged.AddListener(on => { if (on) tween.ChangeTab(no); });
			toggles[i].onValueChanged.AddListener(on => tab.CheckHasNew());
		}
		// the bar's select, cancel and delete buttons are the photo list's, shown on the photo tab
		foreach (var (button, field, onClick) in new (string, string, UnityAction)[] { ("selectButton", "garbage", lineUp.OnGarbage), ("cancelButton", "cancelButton", lineUp.OnCancel), ("deleteButton", "deleteButton", lineUp.Dialog) })
		{
			var go = Get<GameObject>(lineUp, field);
			Set(tab, button, go);
			go.AddComponent<Button>().onClick.AddListener(onClick);
		}
		tab.albumTab.onValueChanged.AddListener(tab.SetSelectDeleteVisibility);
		// the tab that a replay's return turns on is the bar's own
		Set(scene, "reminiscenceTab", tab.reminiscenceTab);
		var page = tween.letterUI;
		var letterUI = Add<LetterUI>(page.gameObject, "letter");
		letterUI.letterBody = new[] { "<name>へ\r\nはじめての手紙です", "<name>へ\r\nずっとそばにいるね", "<name>へ\r\nいつもありがとう" };
		tab.letterItems = new LetterItem[3];
		for (int i = 0; i < 3; i++)
		{
			var letter = tab.letterItems[i] = Item<LetterItem>(tween.letterListUI, "letter");
			letter.myIndex = i;
			letter.needRelationLevel = 11;
			letter.nameText.text = "<fname><name>さんへ";
			letter.GetComponent<Button>().onClick.AddListener(letter.Open);
		}
		// the evolutions (1-9, the last 10) at the level she had, open from the next; the memories from 11 (100-102: the
		// talks MEMORY0-2, 101 going on with 3-5, its update error)
		foreach (int i in Enumerable.Range(1, 10).Concat(Enumerable.Range(100, 3)))
		{
			var item = Item<ReminiscenceItem>(tween.reminiscenceListUI, "reminiscence");
			item.myIndex = i;
			item.needRelationLevel = i < 100 ? i + 1 : 11;
			if (i < 100) item.relationLevelAtTheTime = i;
			item.nameText.text = i < 10 ? "進化" + i : i == 10 ? "最後の進化" : "思い出" + (i - 99);
			item.GetComponent<Button>().onClick.AddListener(item.Open);
		}
		Sounds(root);
		SceneFiles.Back(Get<GameObject>(scene, "backObject"), scene.OnChangeScene);
		SceneFiles.Back(Get<GameObject>(detail, "backObject"), detail.Disable);
		SceneFiles.Back(Get<GameObject>(letterUI, "backObject"), letterUI.Close);
		// The letter page lies a screen to the right until it slides in: its back button is not over the album's.
		page.position += new Vector3(Screen.width, 0f, 0f);
	}

	/// <summary>A list item: a button on that page carrying T.</summary>
	static T Item<T>(Component page, string name) where T : Component { return Add<Button>(page.gameObject, name).gameObject.AddComponent<T>(); }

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
		OpenCamera();
		Press("shutterButton");
		Player.Run(0.2f);
		Press("savePhotoButton");
		Tap("OK");
		Press("albumButton");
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

		// Delete the one shown (its pages' photos let go), then select the newest one and delete it.
		var loaded = pages.Select(p => p.PhotoImage.texture).ToArray();
		Click(detail.transform.Find("deleteButton").gameObject);
		Tap("はい");
		Assert.False(detail.gameObject.activeSelf);
		Assert.All(loaded, t => Assert.True(t == null));
		Assert.False(File.Exists(DataPath + paths[0]));
		Assert.Equal(new[] { paths[3], paths[2], paths[1] }, items.Select(i => i.RelativePath));
		Click(Get<GameObject>(lineUp, "garbage"));
		items[0].OnChosen();
		Click(Get<GameObject>(lineUp, "deleteButton"));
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
	public void SevenPhotosLieInThreeRowsClosingTheOldestScrollsTheListToItsBottom()
	{
		Home(12);
		TakePhotos();
		TakePhotos();
		Singleton<PhotoIOSystem>.Instance.SavePhoto(new Texture2D(4, 4).EncodeToJPG(100), true);
		var lineUp = Get<LineUp>(Open(), "lineUp");
		lineUp.ItemList[6].OnChosen();
		Player.Run(0.5f);
		BackKey();
		Assert.Equal(0f, Get<ScrollRect>(lineUp, "scrollRect").verticalNormalizedPosition);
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
		var pages = scene.GetComponentInChildren<AlbumUITweenManager>();

		// The letter tab brings the letters in. The heavy letter is not bought: it stays locked.
		Tap(tab.letterTab);
		Assert.False(tab.albumTab.isOn || tab.selectButton.activeSelf);
		Assert.Equal(0f, pages.letterListUI.anchoredPosition.x);
		Assert.Equal("？？？？？", letters[1].nameText.text);
		Assert.False(letters[1].GetComponent<Button>().interactable);
		Assert.True(letters[2].newNotification.activeSelf);
		Click(letters[2].gameObject);
		Assert.Contains("佐藤ユウさんへ", Showing());
		Assert.Contains("ユウへ\nいつもありがとう", Showing());
		Assert.False(letters[2].newNotification.activeSelf);

		// The back key closes the letter (its page slides out); the back button goes home.
		Player.Run(0.5f);
		BackKey();
		Player.Run(0.5f);
		Assert.Equal(Screen.width, pages.letterUI.anchoredPosition.x);
		WaitLoaded();
		Assert.Equal("Album", Scene);
		Click(Get<GameObject>(scene, "backObject"));
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Restart();
		Assert.Equal(new[] { false, false, true }, Save.LetterOpenedFlagList);
	}

	[Fact]
	public void AReminiscenceReplaysItsTalkAtItsLevelAndReturnsToTheAlbumOnItsTabALockedOneDoesNot()
	{
		// Below level 11 the last evolution is locked.
		Home(12);
		Save.CharacterData.RelationLevel = 10;
		var last = Open().GetComponentsInChildren<ReminiscenceItem>()[9];
		Assert.Equal("？？？？？", last.nameText.text);
		Assert.False(last.GetComponent<Button>().interactable);
		BackKey();
		WaitLoaded();

		// At level 11 the reminiscence tab brings the list in; the second evolution replays its level's line.
		Save.CharacterData.RelationLevel = Save.CharacterData.NowRelationLevel = 11;
		var scene = Open();
		Tap(Get<AlbumTab>(scene, "tabList").reminiscenceTab);
		Assert.Equal(0f, scene.GetComponentInChildren<AlbumUITweenManager>().reminiscenceListUI.anchoredPosition.x);
		Click(scene.GetComponentsInChildren<ReminiscenceItem>()[1].gameObject);
		Assert.Contains("進化2\n\n回想を行ないますか？", Showing());
		Tap("はい");
		WaitLoaded();
		Assert.Equal("Reminiscence", Scene);
		Assert.Equal(2, Save.CharacterData.NowRelationLevel);
		Assert.Contains("進化2", Showing());
		Player.Run(3f);
		Assert.Contains("ユウのこと、もっと知りたくなったよ", Showing());

		// A tap ends the talk; the scene fades out and the album opens on the reminiscence page, the level as it was.
		Resources.FindObjectsOfTypeAll<TalkController>().Single().OnSkip();
		Assert.True(Player.RunUntil(() => Scene == "Album"));
		WaitLoaded();
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);
		scene = GameObject.Find("Album").GetComponent<AlbumScene>();
		Assert.Equal(0f, scene.GetComponentInChildren<AlbumUITweenManager>().reminiscenceListUI.anchoredPosition.x);

		// The second memory plays its own lines; the back key leaves it at once, the same way.
		Click(scene.GetComponentsInChildren<ReminiscenceItem>()[11].gameObject);
		Tap("はい");
		WaitLoaded();
		Player.Run(3f);
		Assert.Contains("初めて会った日のこと", Showing());
		BackKey();
		WaitLoaded();
		Assert.Equal("Album", Scene);
		Assert.Equal(11, Save.CharacterData.NowRelationLevel);
	}
}
