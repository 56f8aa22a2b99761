/*
 * Runs the study screen from the home bar to the paid rewards. Wire builds the pages, textbook
 * toggles, reward rows, result effects and dialogs. Open boots to home with a given sync and
 * textbook count and enters Study from the bar. Study picks a subject, confirms it, and ends the
 * studying animation under a fixed random seed. The tests then read the success rates, the rewards
 * in the shown result dialog, and the save. They cover a normal study, a greyed subject, a video
 * that doubles the rewards, and a failed study rescued by a video.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StudyTests : SceneTest
{


	/// <summary>
	/// Makes three children named name0 to name2, each set active or inactive as asked. The effects
	/// are made inactive and every other three-slot array is made active.
	/// </summary>
	static T[] Three<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Enumerable.Range(0, 3).Select(i => { var c = Add<T>(parent, name + i); c.gameObject.SetActive(active); return c; }).ToArray();
	}

	// What the scene file holds: the three pages under their controller, the textbook toggles, the reward rows,
	// the result effects (hidden) and dialogs, one fade shared by the check and execute pages, the canvas's raycaster
	// (off while the pages slide), the back buttons' images on the selection and check pages.
	internal static void Wire(GameObject root)
	{
		var canvas = new GameObject("Canvas");
		canvas.transform.SetParent(root.transform, false);
		// The canvas is built inactive and switched on only at the end. The added components
		// therefore do not wake until all their fields are set.
		canvas.SetActive(false);
		var controller = Add<StudyPageController>(canvas, "pages");
		var execute = Add<StudyExecute>(canvas, "execute");
		var check = Add<StudyCheckPage>(canvas, "check");
		var select = Add<StudySelectPage>(canvas, "select");
		Set(controller, "pages", new Page[] { select, check, execute });
		Set(execute, "effects", Three<StudyEffectChecker>(execute.gameObject, "effect", false));
		var dialogs = Three<StudyResultDialog>(execute.gameObject, "result");
		foreach (var d in dialogs)
			foreach (var row in new[] { "coinUI", "expUI", "ticketUI" }) Set(d, row, Add<StudyCheckRewardItem>(d.gameObject, row));
		Set(execute, "dialogs", dialogs);
		Get<Animator>(execute, "studyingAnim").gameObject.SetActive(false);
		var fade = Get<CanvasGroup>(execute, "fadeAnimator");
		fade.gameObject.SetActive(false);
		// One CanvasGroup is handed to both the execute and check pages, so both fade the same
		// hidden object.
		Set(check, "fadeAnimator", fade);
		Set(check, "rewardItems", Three<StudyCheckRewardItem>(check.gameObject, "reward"));
		Set(check, "consumeItems", Three<StudyCheckConsumeItem>(check.gameObject, "use"));
		var books = Three<StudyConsumeItem>(select.gameObject, "book");
		// A toggle change goes straight to its textbook item. In the tests this updates the added
		// sync text and the subjects' success rates.
		foreach (var book in books) Get<Toggle>(book, "input").onValueChanged.AddListener(book.OnValueChange);
		Set(select, "consumeItems", books);
		Set(controller, "raycaster", canvas.AddComponent<GraphicRaycaster>());
		// Only the selection and check pages get a back button and the Slid marker; the execute
		// page gets neither.
		foreach (var (page, onBack) in new (Page, UnityAction)[] { (select, select.OnBack), (check, check.OnBack) })
		{
			page.gameObject.AddComponent<SceneFiles.Slid>();
			SceneFiles.Back(Get<GameObject>(page, "backObject"), onBack);
		}
		canvas.SetActive(true);
	}

	/// <summary>Home with the bar unlocked (relation level 1, the bar's talk seen before); its tap opens "Study", whose first-visit tip is closed.</summary>
	static GameObject Open(int sync, int textbooks = 0)
	{
		Boot();
		Save.TutorialState = TutorialSystem.TutoState.End;
		Save.CharacterData.LevelUp();
		Save.UserData.Sync = sync;
		Save.ItemData.AddItem(ItemInfo.Item.ID.Study1, textbooks);
		SingletonMono<TutorialSystem>.Instance.PlayedTutorialEx(TutorialInfo.Ex.TutoEx.StudyBar);
		Load("Game");
		GameObject.Find("Game").GetComponentInChildren<StudyBar>().OnClick();
		WaitLoaded();
		Assert.Contains("教科と参考書を選んで、セイと一緒に勉強しましょう。\nシンクロ率が上がります。", Showing());
		Tap("OK");
		// "続ける" is the error dialog's button, so its absence means no exception was raised while
		// entering.
		Assert.DoesNotContain("続ける", Showing());
		return GameObject.Find("Study");
	}

	static StudyTypeItem Subject(GameObject root, string name)
	{
		// Matches on the subject's displayed name; Single throws if none or several match.
		return root.GetComponentInChildren<StudySelectPage>().GetComponentsInChildren<StudyTypeItem>().Single(i => Get<TMPro.TextMeshProUGUI>(i, "nameText").text == name);
	}

	static string Text(Component owner, string field) { return Get<TMPro.TextMeshProUGUI>(owner, field).text; }

	static Toggle Textbook(GameObject root, int i) { return Get<Toggle>(root.GetComponentInChildren<StudySelectPage>().GetComponentsInChildren<StudyConsumeItem>()[i], "input"); }

	/// <summary>Chooses the subject, confirms, and studies until the animation's event; the result shows.</summary>
	static StudyExecute Study(GameObject root, string subject, int seed)
	{
		Subject(root, subject).OnClick();
		root.GetComponentInChildren<StudyCheckPage>().OnExecute();
		Assert.Contains("この学習を行ないます\nよろしいですか？", Showing());
		Tap("はい");
		// One second of play brings the execute page up with its studying animation active.
		Player.Run(1f);
		var execute = root.GetComponentInChildren<StudyExecute>();
		Assert.True(Get<Animator>(execute, "studyingAnim").gameObject.activeSelf);
		// The seed is set just before EndStudying, so the result and rewards repeat on every run.
		// Seed 1 with sync 150 gives the Normal dialog in these tests.
		UnityEngine.Random.InitState(seed);
		execute.EndStudying();
		Player.Run(0.5f);
		return execute;
	}

	static StudyResultDialog Shown(StudyExecute execute)
	{
		// The shown dialog is the one whose animator has Enable set. Single fails if none or two
		// are shown.
		return Get<StudyResultDialog[]>(execute, "dialogs").Single(d => Get<Animator>(d, "animator").GetBool("Enable"));
	}

	[Fact]
	public void StudyingFromTheHomeBarPaysTheRewardsUsesTheTextbookAndLocksTheBarForThreeHours()
	{
		var root = Open(150, 2);
		// With sync 150, math shows 55 and Japanese 100. Turning on the first textbook shows .10
		// added and raises math to 63.
		Assert.Equal(new[] { "0", ".50", "55" }, new[] { "syncUpperText", "syncLowerText", "successText" }.Select(f => Text(Subject(root, "数学"), f)));
		Assert.Equal("100", Text(Subject(root, "国語"), "successText"));
		Textbook(root, 0).isOn = true;
		Assert.Equal(".10", Text(root.GetComponentInChildren<StudySelectPage>(), "addSyncLowerText"));
		Assert.Equal("63", Text(Subject(root, "数学"), "successText"));

		var execute = Study(root, "数学", 1);
		var check = root.GetComponentInChildren<StudyCheckPage>();
		var coinRange = Get<StudyCheckRewardItem[]>(check, "rewardItems")[0];
		// The check page shows a coin range of 20 to 40. The textbook row shows 2 before studying
		// and 1 after.
		Assert.Equal(new[] { "20", "40" }, new[] { Text(coinRange, "minText"), Text(coinRange, "maxText") });
		var book = Get<StudyCheckConsumeItem[]>(check, "consumeItems")[0];
		Assert.Equal(new[] { "2", "1" }, new[] { Text(book, "min"), Text(book, "max") });
		// Starting the study stores the time the bar unlocks. Home later counts down from
		// 03:00:01, and the bar stops taking raycasts.
		Assert.Equal(new DateTime(2026, 12, 11, 12, 0, 0), Save.UserData.StudyChangeTime);
		var result = Shown(execute);
		Assert.Same(Get<StudyResultDialog[]>(execute, "dialogs")[(int)StudyExecute.Result.Normal], result);
		// The paid amounts are read from the dialog instead of predicted, then checked against the
		// range and the save.
		int coin = int.Parse(Text(Get<StudyCheckRewardItem>(result, "coinUI"), "maxText"));
		int exp = int.Parse(Text(Get<StudyCheckRewardItem>(result, "expUI"), "maxText"));
		Assert.InRange(coin, 20, 40);

		execute.OnEndStudy();
		Assert.Contains("報酬獲得", Showing());
		Assert.Contains("\nメモリ +" + coin, Showing());
		Assert.Equal(coin, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.Equal(exp, Save.CharacterData.Relation);
		Assert.Equal(1, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Study1));
		// Sync stays at 150, because the textbook only raised the success rate.
		Assert.Equal(150, Save.UserData.Sync);
		Tap("OK");
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Assert.Contains("+" + coin, Showing());
		Assert.Contains("03:00:01", Showing());
		Assert.False(Get<Graphic>(GameObject.Find("Game").GetComponentInChildren<StudyBar>(), "rayreciever").raycastTarget);
	}

	[Fact]
	public void ASubjectAboveTheSyncIsGreyedUntilATextbookLiftsItAndAnEmptyTextbookCannotBeChosen()
	{
		var root = Open(40, 1);
		var math = Subject(root, "数学");
		// Sync 40 is below what math needs, so it shows "---", is not selectable, and is drawn at
		// half alpha.
		Assert.Equal("---", Text(math, "successText"));
		Assert.False(Get<Selectable>(math, "input").interactable);
		Assert.Equal(0.5f, Get<CanvasGroup>(math, "group").alpha);
		// The second and third textbooks have a count of 0, so their toggles are disabled.
		Assert.False(Textbook(root, 1).interactable);
		Assert.False(Textbook(root, 2).interactable);

		Textbook(root, 0).isOn = true;
		// The first textbook lifts math to 5 and makes it selectable.
		Assert.Equal("5", Text(math, "successText"));
		Assert.True(Get<Selectable>(math, "input").interactable);
		Assert.False(Get<GameObject>(math, "cantObj").activeSelf);

		// The back key goes from the confirmation to the selection, and from there home without studying.
		math.OnClick();
		var pages = root.GetComponentInChildren<StudyPageController>();
		Assert.IsType<StudyCheckPage>(pages.NowPage);
		BackKey();
		Assert.IsType<StudySelectPage>(pages.NowPage);
		Player.Run(1f);
		Assert.Equal("Study", Scene);
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);
		// Backing out before confirming stores no study time, so the save keeps DateTime.MinValue.
		Assert.Equal(DateTime.MinValue, Save.UserData.StudyChangeTime);
	}

	[Fact]
	public void AVideoDoublesTheRewardsAndTheyAreTakenOnce()
	{
		var root = Open(150, 2);
		Textbook(root, 0).isOn = true;
		var execute = Study(root, "数学", 1);
		var coinRow = Get<StudyCheckRewardItem>(Shown(execute), "coinUI");
		Assert.Same(Get<StudyResultDialog[]>(execute, "dialogs")[(int)StudyExecute.Result.Normal], Shown(execute));
		int coin = int.Parse(Text(coinRow, "maxText"));

		// Before OnEndStudy nothing has been paid; the video then pays the total coin × 2, so a
		// shown 30 becomes 60.
		execute.OnAds();
		Player.Run(1f);
		Assert.Contains("動画視聴を行なったため\n倍の報酬を獲得しました。\nメモリ +" + coin * 2, Showing());
		Assert.Equal(coin * 2, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		// A second video and OnEndStudy pay nothing more, and one textbook is used in all.
		execute.OnAds();
		execute.OnEndStudy();
		Player.Run(1f);
		Assert.Equal(coin * 2, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.Equal(1, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Study1));
	}

	[Fact]
	public void WithNoSyncTheStudyFailsAndAVideoRescuesTheBaseRewardsAfterAFailedOne()
	{
		var execute = Study(Open(0), "国語", 1);
		// With sync 0 and no textbook, the Fail dialog is the one shown.
		Assert.Same(Get<StudyResultDialog[]>(execute, "dialogs")[(int)StudyExecute.Result.Fail], Shown(execute));

		// Both ad paths are made to fail: a failure message appears and no coins are paid.
		Maio.Fail = UnityEngine.Advertisements.Advertisement.Fail = true;
		execute.OnAds();
		Player.Run(1f);
		Assert.Contains("動画の再生に\n失敗しました。", Showing());
		Tap("OK");
		Assert.Equal(0, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));

		Maio.Fail = UnityEngine.Advertisements.Advertisement.Fail = false;
		execute.OnAds();
		Player.Run(1f);
		var text = Showing().Single(t => t.StartsWith("動画視聴を行なったため\n報酬を獲得しました。"));
		// The amount is parsed from the text between "メモリ +" and the next line break. It is then
		// checked to be 10 to 30, checked against the save, and relation is checked to be 2 to 4.
		int coin = int.Parse(text.Split("メモリ +")[1].Split('\n')[0]);
		Assert.InRange(coin, 10, 30);
		Assert.Equal(coin, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.InRange(Save.CharacterData.Relation, 2, 4);
	}
}
