/*
 * Drives the closet scene from home: each test sets a fixed hour, adds unlock keys to the save,
 * opens the closet and works its tabs and item lists by calling their select handlers directly.
 * Wire and Lists attach the listeners and child objects these steps rely on, and Lists also serves
 * the shop by using whichever sub-selector it finds. Tab selects the active tab with a given
 * title. Pick then selects an entry of the shown list by index and runs 0.2 seconds so its model
 * can load. Results are read from the character's models, the skin system, the closet's
 * personality and, after saving and a restart, the save data.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The closet ("Closet"): try on and take off clothes, preview a skin, choose the voice, save, leave.
/// </summary>
public class ClosetTests : HomeScreenTest
{
	// What the scene file holds: the header with its back button's image, the bonus help panel, and what the shop shares.
	internal static void Wire(GameObject root)
	{
		Lists(root);
		var header = Add<ClosetHeader>(root, "header");
		// The header's backObject gets a back handler that calls header.OnBack, and the leaving
		// test clicks this same object.
		SceneFiles.Back(Get<GameObject>(header, "backObject"), header.OnBack);
		Add<ClosetAboutBonus>(root, "aboutBonus");
	}

	// Shared with the shop: the tabs call the item list, the level gauge has its bar, the next level's item its panel.
	internal static void Lists(GameObject root)
	{
		var tabs = root.GetComponentInChildren<TabSelector>();
		// First throws when neither selector type is under root, so Lists needs one of the two in
		// the scene.
		var list = root.GetComponentsInChildren<MonoBehaviour>().First(c => c is ClosetSubSelector || c is ShopSubSelector);
		// The tab change goes to whichever selector was found. The cast in the else branch holds
		// because First matched only these two types.
		Get<TabSelector.ChangeEvent>(tabs, "onChange").AddListener(list is ClosetSubSelector c ? c.OnChange : ((ShopSubSelector)list).OnChange);
		var detail = root.GetComponentInChildren<ClosetLevelDetail>();
		Add<RectTransform>(Get<RectTransform>(detail, "gageActive").gameObject, "bar");
		// The shop dialog is searched among inactive objects too. When there is none,
		// FirstOrDefault gives null and the Where drops it, so only panels that exist get an item.
		foreach (var panel in new MonoBehaviour[] { detail, root.GetComponentsInChildren<ShopLevelUpDialog>(true).FirstOrDefault() }.Where(p => p != null))
		{
			var item = Add<LevelUpItem>(panel.gameObject, "levelUpItem");
			// The item's itemNameLvMax field points at a text made under a new "lvMax" child.
			Set(item, "itemNameLvMax", Add<TextMeshProUGUI>(Add<RectTransform>(item.gameObject, "lvMax").gameObject, "name"));
		}
	}

	internal static void Tab(string title)
	{
		// Single throws unless exactly one active tab has that title, so a wrong or doubled label
		// fails here.
		Resources.FindObjectsOfTypeAll<TabSelectorItem>().Single(t => t.gameObject.activeInHierarchy && Get<TextMeshProUGUI>(t, "title").text == title).OnSelect();
		Player.Frame();
	}

	/// <summary>
	/// Each read searches again for the object named "Closet", so it follows a reload and fails
	/// when the closet is not loaded.
	/// </summary>
	static ClosetScene Closet { get { return GameObject.Find("Closet").GetComponent<ClosetScene>(); } }
	static ClosetCharacter Character { get { return Closet.GetComponentInChildren<ClosetCharacter>(); } }

	/// <summary>Taps the no-th item of the shown list and waits for its model.</summary>
	static void Pick(int no)
	{
		// Reads the private items list by reflection. In these tests index 0 is the entry that
		// leaves a part empty, and 1 is the first unlocked item.
		Get<System.Collections.Generic.List<ClosetSubSelectorItem>>(Closet.GetComponentInChildren<ClosetSubSelector>(), "items")[no].OnSelect();
		Player.Run(0.2f);
	}

	/// <summary>From home's menu; its first-visit tip is closed.</summary>
	static void Open()
	{
		Tap("クローゼット");
		WaitLoaded();
		// "OK" closes the first-visit tip, and the check that no "続ける" text shows confirms nothing
		// else is left open.
		Tap("OK");
		Assert.DoesNotContain("続ける", Showing());
	}

	[Fact]
	public void TryingOnAHatASkinAndAVoiceThenSavingKeepsTheOutfitAndItsBonus()
	{
		Home(12);
		// One key each for clothes, skin and function, so the hat, skin and voice tabs each have
		// an item at index 1.
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, 14010);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Skin, 20001);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Function, 30020);
		Open();
		Assert.Contains("Lv.1", Showing());
		Assert.Contains("+0%", Showing());
		Closet.GetComponentInChildren<ClosetLevelDetail>().Show();
		Assert.Contains("リボン", Showing());
		var bonus = Closet.GetComponentInChildren<ClosetAboutBonus>();
		bonus.Show();
		Assert.True(Get<Animator>(bonus, "animator").GetBool("Enable"));
		// Only tabs active in the hierarchy are counted, and the six must come in this order.
		Assert.Equal(new[] { "服", "髪型", "瞳", "帽子", "スキン", "ボイス" }, Resources.FindObjectsOfTypeAll<TabSelectorItem>().Where(t => t.gameObject.activeInHierarchy).Select(t => Get<TextMeshProUGUI>(t, "title").text));

		Tab("帽子");
		Pick(1);
		// Wearing model 14010 in the hat slot raises the bonus shown from +0% to +5%.
		Assert.Equal(14010, Character.ModelDic[ClothesInfo.InnerTypes.InnerType.Hat].Id);
		Assert.Contains("ねこみみ", Showing());
		Assert.Contains("+5%", Showing());
		Tab("スキン");
		Pick(1);
		Assert.Equal(20001, Singleton<SkinSystem>.Instance.NowId);
		Tab("ボイス");
		Pick(1);
		Assert.Equal(2, Closet.Personality);
		Assert.Contains("甘えんぼなセイ", Showing());

		// OnSave is called directly. Its message is closed with OK before Restart reloads
		// everything from the save.
		Closet.OnSave();
		Assert.Contains("着せ替えアイテムを\n変更しました", Showing());
		Tap("OK");
		Restart();
		// The three starting ids plus the hat, sorted so the check does not depend on the order
		// ClothesIds keeps.
		Assert.Equal(new[] { 11000, 12000, 13000, 14010 }, Save.CharacterData.ClothesIds.OrderBy(i => i));
		// SyncBonus 5 matches the +5% shown for the hat.
		Assert.Equal(5, Save.CharacterData.SyncBonus);
		Assert.Equal(20001, Save.UserData.SkinId);
		Assert.Equal(2, Save.CharacterData.Personality);
		Assert.Equal(Tutorial.ChangeClothes.ClothesChange, Save.UserData.IsChangeClothes);
	}

	[Fact]
	public void LeavingWithChangesAsksFirstAndYesDropsThem()
	{
		Home(12);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, 12010);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Skin, 20001);
		Open();
		Tab("髪型");
		Pick(1);
		Tab("スキン");
		Pick(1);

		// With unsaved hair and skin changes, the back key brings the discard question, and "いいえ"
		// keeps the closet.
		BackKey();
		Assert.Contains("変更を破棄して<br>画面を移動します<br>本当によろしいですか？", Showing());
		Tap("いいえ");
		Assert.Equal("Closet", Scene);
		// The header's back object asks the same question. "はい" loads home with the skin back at
		// 20000 and the clothes equal to FirstClothes.
		Click(Get<GameObject>(Closet.GetComponentInChildren<ClosetHeader>(), "backObject"));
		Tap("はい");
		WaitLoaded();
		Assert.Equal("Game", Scene);
		Assert.Equal(20000, Singleton<SkinSystem>.Instance.NowId);
		Assert.Equal(CharacterData.FirstClothes, Save.CharacterData.ClothesIds);
	}

	[Fact]
	public void NoneForAPartNotWornHairThatCannotComeOffAndATapWhileLoadingChangeNothing()
	{
		Home(12);
		Save.ProductData.AddItemUnlockKey(ProductInfo.Item.Contains.Clothes, 14010);
		Open();
		Tab("帽子");
		// Choosing index 0 when no hat is worn raises no prompt and leaves the hat slot empty.
		Pick(0);
		Assert.DoesNotContain("続ける", Showing());
		Assert.False(Character.ModelDic.ContainsKey(ClothesInfo.InnerTypes.InnerType.Hat));
		Tab("髪型");
		// On the hair tab, index 0 keeps hair 12000 in place and IsChanged stays false.
		Pick(0);
		Assert.Equal(12000, Character.ModelDic[ClothesInfo.InnerTypes.InnerType.HairStyle].Id);
		Assert.False(Closet.IsChanged());

		Tab("帽子");
		var items = Get<System.Collections.Generic.List<ClosetSubSelectorItem>>(Closet.GetComponentInChildren<ClosetSubSelector>(), "items");
		// Both taps happen before any frame runs. The second one, made while 14010 loads, is
		// dropped, so the hat still ends as 14010.
		items[1].OnSelect();
		items[0].OnSelect();
		Player.Run(0.2f);
		Assert.Equal(14010, Character.ModelDic[ClothesInfo.InnerTypes.InnerType.Hat].Id);
		// Once the load has finished, index 0 takes the hat off.
		Pick(0);
		Assert.False(Character.ModelDic.ContainsKey(ClothesInfo.InnerTypes.InnerType.Hat));
	}
}
