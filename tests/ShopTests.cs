/*
 * Drives the shop screen from home through a purchase and back. Wire fills the shop scene's
 * purchase rows, list badges and events. Open enters the shop with the given coins and tickets.
 * Each test selects products, opens the purchase dialog, and checks the rows, the save and the
 * scene it returns to. The static accessors look the shop up by the GameObject name "Shop" on
 * every read, so they work only while that scene is loaded. A coin purchase runs the three
 * onPurchase listeners, which is how the closet level shown and saved goes from 1 to 2.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop ("Shop"): browse and preview, buy with coins or tickets, the closet level; money purchases fail (unpaid billing).
/// </summary>
public class ShopTests : HomeScreenTest
{

	// What the scene file holds besides the closet's lists: the header's back button's image, the list item prefab's
	// bonus badges, the purchase rows (coin, ticket, money) and their lines, and the events a purchase and a selection call.
	internal static void Wire(GameObject root)
	{
		// The closet's list wiring is shared; the shop-only parts are added on top of it.
		ClosetTests.Lists(root);
		var scene = root.GetComponent<ShopScene>();
		var header = Get<ShopHeader>(scene, "header");
		SceneFiles.Back(Get<GameObject>(header, "backObject"), header.OnBack);
		var list = root.GetComponentInChildren<ShopSubSelector>();
		var prefab = Get<GameObject>(list, "itemPrefab");
		// The template stays inactive, so it is not itself an entry. Each of its three badges gets
		// a text, which the item holds as "bonus".
		prefab.SetActive(false);
		ClosetTests.Set(prefab.AddComponent<ShopSubSelectorItem>(), "bonus", Enumerable.Range(0, 3).Select(i => Add<TextMeshProUGUI>(Add<RectTransform>(prefab, "badge").gameObject, "text")).ToArray());
		// Get and Set reach fields by name, so "selectCalblack" is used exactly as spelled.
		Get<UnityEvent>(list, "selectCalblack").AddListener(root.GetComponentInChildren<ShopSelector>().OnChildSelect);

		var purchaser = root.GetComponentInChildren<ShopPurchash>();
		// The rows are indexed 0, 1, 2, and the tests read them in that order. For example, a
		// product with only a coin price shows {true, false, false}.
		var rows = Enumerable.Range(0, 3).Select(i => Add<RectTransform>(purchaser.gameObject, "row").gameObject).ToArray();
		ClosetTests.Set(purchaser, "purcashParent", rows);
		ClosetTests.Set(purchaser, "purcashTitle", rows.Select(r => Add<TextMeshProUGUI>(r, "title")).ToArray());
		ClosetTests.Set(purchaser, "purcashValue", rows.Select(r => Add<TextMeshProUGUI>(r, "value")).ToArray());
		ClosetTests.Set(purchaser, "purcashButton", rows.Select(r => Add<Button>(r, "button")).ToArray());
		ClosetTests.Set(purchaser, "lines", new[] { Add<RectTransform>(purchaser.gameObject, "line").gameObject, Add<RectTransform>(purchaser.gameObject, "line").gameObject });
		var onPurchase = Get<UnityEvent>(purchaser, "onPurchase");
		// UnityEvent calls runtime listeners in the order they were added. The closet level check
		// therefore runs after the scene's purchase handler and before OnPurchaseAfter.
		onPurchase.AddListener(scene.OnPurchase);
		onPurchase.AddListener(root.GetComponentInChildren<ShopClosetLevel>().CheckUpdate);
		onPurchase.AddListener(scene.OnPurchaseAfter);
	}

	/// <summary>
	/// GameObject.Find returns null when no "Shop" exists, so this getter then throws a
	/// NullReferenceException.
	/// </summary>
	static ShopScene Shop { get { return GameObject.Find("Shop").GetComponent<ShopScene>(); } }
	static ShopPurchash Purchaser { get { return Shop.GetComponentInChildren<ShopPurchash>(); } }
	/// <summary>
	/// These are read by field name on each access, so they reflect the purchaser's current arrays.
	/// </summary>
	static GameObject[] Rows { get { return Get<GameObject[]>(Purchaser, "purcashParent"); } }
	static Button[] RowButtons { get { return Get<Button[]>(Purchaser, "purcashButton"); } }

	/// <summary>From home's menu with these coins, tickets and relation level; its first-visit tip is closed.</summary>
	static void Open(int coins = 0, int tickets = 0, int relationLevel = 0)
	{
		// The relation level goes in through Home's wire callback instead of being set after Home
		// returns.
		Home(12, wire: _ => Save.CharacterData.RelationLevel = relationLevel);
		Save.ItemData.AddItem(ItemInfo.Item.ID.Coin, coins);
		Save.ItemData.AddItem(ItemInfo.Item.ID.Ticket, tickets);
		Tap("ショップ");
		WaitLoaded();
		Tap("OK");
	}

	/// <summary>Taps the product named name in the shown list and waits for its preview.</summary>
	static void Select(string name)
	{
		var items = Get<List<ShopSubSelectorItem>>(Shop.GetComponentInChildren<ShopSubSelector>(), "items");
		// Only active items count, so the inactive template and hidden products are skipped.
		// Single throws if the name is missing or appears twice.
		items.Single(i => i.gameObject.activeSelf && Get<ProductInfo.Table.TableParam>(i, "product").name == name).OnSelect();
		// This lets the preview load before the assertions read it.
		Player.Run(0.2f);
	}

	[Fact]
	public void BuyingClothesWithCoinsUnlocksThemAndTheClosetLevelsUp()
	{
		Open(coins: 1000);
		Assert.Contains("Lv.1", Showing());
		Assert.Contains("1000", Showing());
		Assert.Contains("????", Showing());
		Select("セーラー服");
		Assert.Contains("学生気分のセーラー服", Showing());
		Assert.Contains("300", Showing());
		Assert.Contains(11010, Shop.GetComponentInChildren<ShopCharacter>().ModelDic.Keys);

		// Only row 0 is shown for this product. Its button is live because 1000 coins cover the
		// price of 300.
		Shop.Purchase();
		Assert.Contains("「セーラー服」\nを購入しますか？", Showing());
		Assert.Equal(new[] { true, false, false }, Rows.Select(r => r.activeSelf));
		Assert.True(RowButtons[0].interactable);
		Purchaser.OnConsumeCoin();
		Assert.Contains("購入しました", Showing());
		Tap("OK");
		Assert.Contains("Lv.2", Showing());
		Assert.Contains("700", Showing());
		Assert.DoesNotContain("続ける", Showing());
		BackKey();
		WaitLoaded();
		Assert.Equal("Game", Scene);

		// Restart reloads from the save, so these checks read persisted state: 1000 − 300 = 700
		// coins, product 1, clothes key 11010, and closet level 2 with its extra key 15010.
		Restart();
		Assert.Equal(700, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Coin));
		Assert.True(Save.ProductData.HasProduct(1));
		Assert.True(Save.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, 11010));
		Assert.Equal(2, Save.UserData.ClosetLevel);
		Assert.True(Save.ProductData.HasItemUnlockKey(ProductInfo.Item.Contains.Clothes, 15010));
	}

	[Fact]
	public void TooFewCoinsDisableTheRowAndSingleItemsAndSetsWarnAboutEachOther()
	{
		// 100 coins and 3 tickets are too few for the skin's coin and ticket rows, yet enough to
		// buy the cat ears with tickets.
		Open(coins: 100, tickets: 3);
		var buy = Get<Button>(Shop.GetComponentInChildren<ShopFooter>(), "buyButton");
		Select("ナイトスキン");
		// Previewing a skin applies it at once, before any purchase.
		Assert.Equal(20001, Singleton<SkinSystem>.Instance.NowId);
		Shop.Purchase();
		Assert.Equal(new[] { true, true, false }, Rows.Select(r => r.activeSelf));
		Assert.Equal(new[] { false, false }, RowButtons.Take(2).Select(b => b.interactable));
		Purchaser.OnCancel();

		Select("ねこみみ");
		Shop.Purchase();
		Assert.Contains("※特売セット内、\n「帽子セット」\nに含まれている商品です。", Showing());
		Assert.True(RowButtons[1].interactable);
		Purchaser.OnConsumeTicket();
		Tap("OK");
		// 3 tickets minus the cat ears' price leaves 0, so that price is 3 tickets.
		Assert.Equal(0, Save.ItemData.GetItemCount(ItemInfo.Item.ID.Ticket));
		Select("ねこみみ");
		// An owned single item disables the footer's buy button.
		Assert.False(buy.interactable);

		Select("帽子セット");
		// The set stays buyable after one of its items is owned. Its dialog lists the contained
		// items together with their purchase state.
		Assert.True(buy.interactable);
		Shop.Purchase();
		Assert.Contains("【帽子】ねこみみ", Showing());
		Assert.Contains("未購入", Showing());
		Assert.False(RowButtons[0].interactable);
		Purchaser.OnCancel();

		// Clicking the header's back image also returns to Game.
		Click(Get<GameObject>(Shop.GetComponentInChildren<ShopHeader>(), "backObject"));
		WaitLoaded();
		Assert.Equal("Game", Scene);
	}

	[Fact]
	public void MoneyOnlyProductsStayHiddenAndRestoringFailsWhileBillingIsUnpaid()
	{
		Open(coins: 5000, relationLevel: 3);
		ClosetTests.Tab("ボイス");
		// Only active items are listed. With this save, a single voice is shown.
		var shown = Get<List<ShopSubSelectorItem>>(Shop.GetComponentInChildren<ShopSubSelector>(), "items").Where(i => i.gameObject.activeSelf);
		Assert.Equal(new[] { "甘えんぼボイス" }, shown.Select(i => Get<ProductInfo.Table.TableParam>(i, "product").name));
		Select("甘えんぼボイス");
		Shop.Purchase();
		// The coin and ticket rows are shown; the third row is hidden.
		Assert.Equal(new[] { true, true, false }, Rows.Select(r => r.activeSelf));

		// restoring purchases (options) fails: the store has nothing bought
		Click(Get<GameObject>(Shop.GetComponentInChildren<ShopHeader>(), "backObject"));
		WaitLoaded();
		Tap("オプション");
		WaitLoaded();
		var config = Object.FindObjectOfType<ConfigPage>();
		Assert.True(Get<GameObject>(config, "restoreButton").activeSelf);
		// Pressing restore reports failure, and product 6 stays unowned.
		config.OnClickRestoraion();
		Assert.Contains("購入品の復元に失敗しました", Showing());
		Assert.False(Save.ProductData.HasProduct(6));
	}
}
