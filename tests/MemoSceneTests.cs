/*
 * Tests the memo scene. Memos are saved through MemoIOSystem before the scene opens; the tests
 * then drive MemoUI, MemoEditUI and MemoSettingUI. They check both the list's sections and the
 * files under the Memo folder. SceneFiles calls Wire on each load of the Memo scene to build the
 * tab sections, tab toggles, date drums, settings page and back buttons that the pages use. Files
 * reads every memo file in a fixed order, so assertions can compare saved contents as plain
 * strings.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MemoSceneTests : HomeScreenTest
{
	static MemoData Memo(string text, int tab, int dueDay = 0)
	{
		// isEnableEndDate is on only for a due day above zero, while endDay is kept at 1 or more
		// even without a due date.
		var memo = new MemoData { memoText = text, tabIndex = tab, isEnableEndDate = dueDay > 0, endYear = 2026, endMonth = 12, endDay = Math.Max(dueDay, 1) };
		// Each memo gets a fresh Guid as its id, so memos with equal texts stay distinct.
		memo.SetID(Guid.NewGuid());
		// SaveMemo returning null fails the test at once.
		Assert.NotNull(Singleton<MemoIOSystem>.Instance.SaveMemo(memo));
		return memo;
	}

	/// <summary>
	/// Each file is read whole and ordered by its text from the twelfth character on, so the order
	/// ignores the eleven leading characters.
	/// </summary>
	static string[] Files { get { return Directory.GetFiles(Application.persistentDataPath + "/Memo").Select(File.ReadAllText).OrderBy(t => t.Substring(11)).ToArray(); } }

	// What the scene file holds: the three tabs' section objects and toggles, the due date's three drums, the settings
	// page and its button, the three pages' back buttons (the stand-in lays out no anchors: the pages that slide in over
	// the list keep their back buttons apart).
	internal static void Wire(GameObject root)
	{
		var ui = root.GetComponentInChildren<MemoUI>();
		foreach (var group in new[] { ui.tab1Group, ui.tab2Group, ui.tab3Group })
		{
			// Each public field of TabGroup gets its own new object named after the field, for
			// each of the three tabs.
			foreach (var f in typeof(MemoUI.TabGroup).GetFields()) f.SetValue(group, Add<RectTransform>(ui.gameObject, f.Name).gameObject);
		}
		var tab = Add<MemoTab>(ui.gameObject, "tabs");
		var texts = new[] { ui.tab1Text, ui.tab2Text, ui.tab3Text };
		tab.textColors = texts.Select(t => t.gameObject.AddComponent<SkinColor>()).ToArray();
		// Each tab label gets a SkinColor and a child Toggle. The first starts on, and the shared
		// ToggleGroup keeps one on at a time.
		tab.tabs = texts.Select(t => Add<Toggle>(t.gameObject, "toggle")).ToArray();
		tab.tabs[0].isOn = true;
		var toggles = tab.gameObject.AddComponent<ToggleGroup>();
		for (int i = 0; i < 3; i++)
		{
			// The index is copied on each pass so each listener selects its own tab, not the loop
			// variable's final value of 3.
			int no = i;
			tab.tabs[i].group = toggles;
			tab.tabs[i].onValueChanged.AddListener(on => ui.SelectTab(no));
			tab.tabs[i].onValueChanged.AddListener(on => tab.ChangeChecked());
		}
		var edit = ui.memoEditUI;
		// Each drum is shared by the end-date picker and the edit page, so both read the same
		// scroll; they are sized 100, 12 and 31.
		edit.endDate.yearScroll = edit.yearScroll = Drum(edit.gameObject, "year", 100);
		edit.endDate.monthScroll = edit.monthScroll = Drum(edit.gameObject, "month", 12);
		edit.endDate.dayScroll = edit.dayScroll = Drum(edit.gameObject, "day", 31);
		var settings = Add<MemoSettingUI>(ui.gameObject, "setting");
		Add<Button>(ui.gameObject, "settingButton").onClick.AddListener(settings.Open);
		var backs = new[] { ui.backObject, edit.backObject, settings.backObject };
		var onBacks = new UnityAction[] { ui.OnBack, edit.OnBack, settings.OnBack };
		for (int i = 0; i < 3; i++)
		{
			SceneFiles.Back(backs[i], onBacks[i]);
			// The three buttons all start at the same corner, so each is moved 1080 further right
			// than the one before. This keeps the pages' back buttons from overlapping for the
			// back key's hit test.
			backs[i].transform.position += new Vector3(1080f * i, 0f, 0f);
		}
	}

	static MemoUI Open()
	{
		Home(12);
		Tap("メモ");
		WaitLoaded();
		Assert.Equal("Memo", Scene);
		Assert.DoesNotContain("続ける", Showing());
		return GameObject.Find("Memo").GetComponentInChildren<MemoUI>();
	}

	static MemoListItem Item(MemoUI ui, string name) { return ui.GetComponentsInChildren<MemoListItem>().Single(i => i.nameText.text == name); }

	/// <summary>Taps the memo text, types on the keyboard that opens and closes it.</summary>
	static void Type(MemoEditUI edit, string text)
	{
		var tap = new PointerEventData(null) { position = new Vector2(300f, 800f) };
		// The keyboard opens for a tap on the text. Typed text is taken on the next frame, and
		// setting done closes the keyboard on the frame after.
		edit.PreOpenKeyboard(tap);
		edit.OpenKeyboard(tap);
		TouchScreenKeyboard.LastOpened.text = text;
		Player.Frame();
		TouchScreenKeyboard.LastOpened.done = true;
		Player.Frame();
	}

	[Fact]
	public void MemosOpenInTheirTabsSortedIntoSectionsByDueDate()
	{
		// Due days 9, 11, 14 and 21 go to the past, today, this week and later sections, showing
		// 0, 1, 4 and 7+; one memo with no date goes to the anytime section.
		Memo("卵", 0, 9);
		Memo("牛乳\n2本", 0, 11);
		Memo("洗剤", 0, 14);
		Memo("米", 0, 21);
		Memo("電池", 0);
		Memo("本を返す", 2);
		var ui = Open();

		Assert.Equal(new[] { "お買い物", "やること", "その他" }, new[] { ui.tab1Text.text, ui.tab2Text.text, ui.tab3Text.text });
		// A two-line memo is listed by its first line only.
		Assert.Contains("牛乳", Showing());
		Assert.Contains("2026/12/11", Showing());
		Assert.Contains("(金)", Showing());
		Assert.Equal(new[] { "0", "1", "4", "7+" }, new[] { "卵", "牛乳", "洗剤", "米" }.Select(n => Item(ui, n).remainingDaysText.text));
		Assert.True(Item(ui, "卵").underbar.activeSelf);
		Assert.Same(ui.tab1Group.memoPastListRoot.transform, Item(ui, "卵").transform.parent);
		Assert.Same(ui.tab1Group.memoTodayListRoot.transform, Item(ui, "牛乳").transform.parent);
		Assert.Same(ui.tab1Group.memoThisWeekListRoot.transform, Item(ui, "洗剤").transform.parent);
		Assert.Same(ui.tab1Group.memoFutureListRoot.transform, Item(ui, "米").transform.parent);
		Assert.Same(ui.tab1Group.memoAnyTimeListRoot.transform, Item(ui, "電池").transform.parent);
		Assert.Same(ui.tab3Group.memoAnyTimeListRoot.transform, Item(ui, "本を返す").transform.parent);
		Assert.True(ui.tab2Group.memoNoMemoText.activeSelf);
		Assert.False(ui.tab1Group.memoNoMemoText.activeSelf);

		// Turning on the third toggle and running 0.3 selects index 2 and slides the third list in
		// with anchorMin at zero. It also sets the labels' colour tags to 2, 2, 0.
		ui.GetComponentInChildren<MemoTab>().tabs[2].isOn = true;
		Player.Run(0.3f);
		Assert.Equal(2, ui.TabIndex);
		Assert.Equal(Vector2.zero, ui.UITweenManager.MemoList3.anchorMin);
		Assert.Equal(new[] { 2, 2, 0 }, new[] { ui.tab1Text, ui.tab2Text, ui.tab3Text }.Select(t => (int)t.GetComponent<SkinColor>().ColorTag));

		Click(ui.backObject);
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void AMemoIsWrittenWithADueDateEditedWithoutOneAndTheTwentyFirstIsRefused()
	{
		// With 19 memos, one more makes 20; any add after that is refused as over the limit.
		for (int i = 0; i < 19; i++) Memo("メモ" + i, 0);
		var ui = Open();
		var edit = ui.memoEditUI;
		ui.OnAdd();
		Player.Frame();
		BackKey();	// a new memo is given up only when asked
		Tap("はい");
		ui.OnAdd();
		// Saving with no text shows an error and writes nothing.
		edit.SaveMemo();
		Assert.Contains("メモが書かれていません\n", Showing());
		Tap("OK");

		// The typed yen sign is stored as the full-width one, as both the file and the list name
		// show.
		Type(edit, "牛乳¥\n2本");
		edit.endDate.OnClick();
		// CenterContent 23 on the day drum picks the 24th, so the drum index is the day minus one.
		edit.dayScroll.CenterContent = 23;
		Player.Frame();
		edit.SaveMemo();
		Player.Frame();
		Assert.Contains("20261224010牛乳￥\n2本", Files);
		Assert.Contains("2026/12/24", Showing());

		Item(ui, "牛乳￥").GetComponent<Button>().onClick.Invoke();
		Player.Frame();
		Click(edit.backObject);	// unchanged: back to the list at once
		Player.Run(0.3f);
		// anchorMin.x of 1 means the edit page has slid off to the right.
		Assert.Equal(1f, ui.UITweenManager.EditUI.anchorMin.x);
		Item(ui, "牛乳￥").GetComponent<Button>().onClick.Invoke();
		Player.Frame();
		edit.endDate.OnClick();
		Type(edit, "牛乳");
		string file = Directory.GetFiles(Application.persistentDataPath + "/Memo").Single(f => File.ReadAllText(f).Contains("牛乳"));
		using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None)) edit.SaveMemo();	// the file busy: the memo is kept as it was
		Assert.Contains("メモの保存に失敗しました\n", Showing());
		Tap("OK");
		Assert.Contains("20261224010牛乳￥\n2本", Files);
		edit.SaveMemo();
		Player.Frame();
		// The retry rewrites the same memo: still 20 files, now with the new text and no due date.
		Assert.Equal(20, Files.Length);
		Assert.Contains("20261224000牛乳", Files);

		ui.OnAdd();
		Assert.Contains("メモの上限を超えています\nこれ以上は登録できません", Showing());
	}

	[Fact]
	public void ADoneMemoIsCheckedThenDeletedAloneOrWithTheOtherCheckedOnesOfItsTab()
	{
		Memo("卵", 0);
		Memo("パン", 0);
		Memo("本", 1);
		var ui = Open();
		// Sets the checked state both through the item's handler and on its box. Checking alone
		// already rewrites the memo's file.
		MemoListItem Check(string name)
		{
			var item = Item(ui, name);
			item.OnChangeChecked(true);
			item.checkBox.isOn = true;
			return item;
		}
		var egg = Check("卵");
		Assert.Contains("20261201100卵", Files);
		Assert.True(ui.deleteButton.activeSelf);
		// The checked item's own button deletes only that memo, after a confirmation.
		egg.checkedButton.GetComponent<Button>().onClick.Invoke();
		Tap("はい");
		Assert.DoesNotContain("20261201100卵", Files);

		Check("パン");
		Check("本");
		// OnDelete removes the checked memos of the shown tab only: the second tab's checked memo
		// stays.
		ui.OnDelete();
		Tap("はい");
		Assert.Equal(new[] { "20261201101本" }, Files);
		Assert.DoesNotContain("パン", Showing());

		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void TabsAreRenamedAndReorderedAnEmptyNameIsKeptAndTheDefaultsComeBack()
	{
		Memo("卵", 0);
		var ui = Open();
		var settings = ui.GetComponentInChildren<MemoSettingUI>();
		void Setting()
		{
			ui.transform.Find("settingButton").GetComponent<Button>().onClick.Invoke();
			Player.Frame();
		}
		Setting();
		Assert.Equal("やること", settings.tab2Text.text);
		// A changed name makes the back key ask first; after yes the page slides out and Tab1Name
		// still holds the old name.
		settings.tab1Text.text = "食べ物";
		settings.EndEditSetting();
		BackKey();	// changed: given up only when asked
		Tap("はい");
		Player.Run(0.3f);
		Assert.Equal(1f, ui.UITweenManager.SettingUI.anchorMin.x);
		Assert.Equal("お買い物", Save.Tab1Name);

		Setting();
		settings.tab2Text.text = "宿題";
		// The empty third name is saved as the default name, not as empty.
		settings.tab3Text.text = "";
		settings.EndEditSetting();
		// Giving the first place to the third tab swaps orders, so the third dropdown takes 0; the
		// save stores TabOrder 5 and the labels show the tabs reversed.
		settings.tab1Dropdown.value = 2;
		settings.SwapTabOrder();
		Assert.Equal(0, settings.tab3Dropdown.value);
		settings.SaveSetting();
		Player.Frame();

		Assert.Equal((5, "お買い物", "宿題", "その他"), (Save.TabOrder, Save.Tab1Name, Save.Tab2Name, Save.Tab3Name));
		Assert.Equal(new[] { "その他", "宿題", "お買い物" }, new[] { ui.tab1Text.text, ui.tab2Text.text, ui.tab3Text.text });
		// The memo saved in tab 0 now sits in tab3Group, the third place shown.
		Assert.Same(ui.tab3Group.memoAnyTimeListRoot.transform, Item(ui, "卵").transform.parent);
		ui.OnAdd();	// the first tab shown is now the third one saved
		Player.Frame();
		Type(ui.memoEditUI, "電池");
		ui.memoEditUI.SaveMemo();
		Assert.Contains("20261211002電池", Files);

		Setting();
		Click(settings.backObject);	// unchanged: back to the list at once
		Player.Run(0.3f);
		Assert.Equal(1f, ui.UITweenManager.SettingUI.anchorMin.x);
		Setting();
		// Reset after confirmation restores TabOrder 0, the default names and the first label.
		settings.OnReset();
		Tap("はい");
		Assert.Equal((0, "やること"), (Save.TabOrder, Save.Tab2Name));
		Assert.Equal("お買い物", ui.tab1Text.text);
	}
}
