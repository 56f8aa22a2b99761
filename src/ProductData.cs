/*
 * Tracks owned products and unlocked items. Owned product IDs are mapped through a product table,
 * loaded from Resources, to item types and IDs. unlockItems holds those items merged with items
 * unlocked outside any purchase, and HasItemUnlockKey queries it. The sets and dictionaries are
 * flattened into arrays and parallel lists before Unity serialization and rebuilt afterwards.
 * Initialize must run before purchases can turn into item unlocks, because productTable starts
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ProductData : ISerializationCallbackReceiver
{
	/// <summary>
	/// This path is passed to Resources.Load, so it is resolved relative to a Resources folder.
	/// </summary>
	private const string ProductAssetPath = "Assets/ProductInfo";

	[SerializeField]
	private int[] serializeHasProducts;
	[SerializeField]
	private int[] serializeUnlockProducts;

	private ProductInfo productInfo;

	private HashSet<int> hasProducts = new HashSet<int> ();
	private HashSet<int> unlockProducts = new HashSet<int> ();
	private Dictionary<ProductInfo.Item.Contains, HashSet<int>> unlockItems = new Dictionary<ProductInfo.Item.Contains,HashSet<int>> ();
	private Dictionary<ProductInfo.Item.Contains, HashSet<int>> noProductUnlockItems = new Dictionary<ProductInfo.Item.Contains,HashSet<int>> ();
	[SerializeField]
	private List<int> noProductUnlockItemType = new List<int> ();
	[SerializeField]
	private List<int> noProductUnlockItemIds = new List<int> ();
	private Dictionary<int, ProductInfo.Table.TableParam> productTable = new Dictionary<int, ProductInfo.Table.TableParam> ();

	public ProductData ()
	{
	}

	//== ISerializationCallbackReceiver ========================================================

	public void Initialize ()
	{
		// 商品情報
		productInfo = Resources.Load<ProductInfo> (ProductAssetPath);
		// Resources.Load returns null when the asset is absent, and the loop would then throw.
		// productTable is never cleared, so a repeated id, or a second call to Initialize, makes
		// Add throw.
		foreach (ProductInfo.Table.TableParam param in productInfo.TableSheet.Param) {
			productTable.Add (param.id, param);
		}

		Restore ();
	}

	public void OnBeforeSerialize ()
	{
		// Unity does not serialize HashSet, so both sets are copied into arrays first.
		serializeHasProducts = hasProducts.ToArray ();
		serializeUnlockProducts = unlockProducts.ToArray ();

		noProductUnlockItemType.Clear ();
		noProductUnlockItemIds.Clear ();
		// Each unlocked item becomes one entry in two parallel lists, with the type at index i
		// paired with the id at index i. For example, type A holding {3, 5} becomes types [A, A]
		// and ids [3, 5].
		foreach (KeyValuePair< ProductInfo.Item.Contains, HashSet<int>> items in noProductUnlockItems) {

			foreach (int itemId in items.Value) {
				noProductUnlockItemType.Add ((int)items.Key);
				noProductUnlockItemIds.Add (itemId);
			}
		}

	}

	public void OnAfterDeserialize ()
	{
		if (serializeHasProducts != null) {
			hasProducts = new HashSet<int> (serializeHasProducts);
		}
		if (serializeUnlockProducts != null) {
			unlockProducts = new HashSet<int> (serializeUnlockProducts);
		}

		// Reads the two lists back in pairs. noProductUnlockItems is not cleared first, so the
		// entries merge with any already present, and the HashSet drops duplicates.
		for (int i = 0, count = noProductUnlockItemType.Count; i < count; i++) {

			ProductInfo.Item.Contains key = (ProductInfo.Item.Contains)noProductUnlockItemType [i];

			if (!noProductUnlockItems.ContainsKey (key)) {
				noProductUnlockItems.Add (key, new HashSet<int> ());
			}
			noProductUnlockItems [key].Add (noProductUnlockItemIds [i]);
		}

		// unlockItems itself is never serialized, so it is rebuilt here. Purchased products
		// contribute only if productTable is already filled.
		UpdateUnlockItems ();
	}

	//-----------------------------------
	// Public methods.

	public void Restore ()
	{
		// 購入済みの商品を復元する
		var boughtList = SingletonMono<IAPSystem>.Instance.BoughtIds;
		// Each store ID from the IAP system is matched against storeId, and the first matching
		// table entry wins. IDs with no match are ignored, and Restore never removes products that
		// are already owned.
		foreach (string id in boughtList) {
			foreach (var kvp in productTable) {
				if (kvp.Value.storeId == id) {
					hasProducts.Add (kvp.Key);
					break;
				}
			}
		}

		UpdateUnlockItems ();
	}


	public void AddProduct (int productId)
	{
		hasProducts.Add (productId);

		// Adding a product rebuilds the entire unlock map. AddProductUnlockKey, by contrast,
		// touches only unlockProducts and does not affect item unlocks.
		UpdateUnlockItems ();
	}

	public bool HasProduct (int productId)
	{
		return hasProducts.Contains (productId);
	}

	public void AddProductUnlockKey (int productId)
	{
		unlockProducts.Add (productId);
	}

	public bool HasProductUnlockKey (int productId)
	{
		return unlockProducts == null ? false : unlockProducts.Contains (productId);
	}


	public void AddItemUnlockKey (ProductInfo.Item.Contains type, int id)
	{
		if (!noProductUnlockItems.ContainsKey (type)) {
			noProductUnlockItems.Add (type, new HashSet<int> ());
		}
		noProductUnlockItems [type].Add (id);

		// Updates unlockItems incrementally. Because the key is also recorded in
		// noProductUnlockItems, it survives later rebuilds and serialization.
		AddUnlockItemList (type, id);
	}

	public bool HasItemUnlockKey (ProductInfo.Item.Contains type, int id)
	{
		// Returns false for a type that has no unlocked items yet.
		return unlockItems.ContainsKey (type) ? unlockItems [type].Contains (id) : false;
	}

	private void UpdateUnlockItems ()
	{
		// Rebuilt from scratch, so anything not backed by an owned product or a no-product key
		// drops out.
		unlockItems.Clear ();

		foreach (int productId in hasProducts) {

			if (productTable.ContainsKey (productId)) {
				ProductInfo.Table.TableParam param = productTable [productId];

				// 説明用に購入アイテム情報を複数定義できるようにしているので，その分ループする
				for (int i = 0, count = param.containsType.Length; i < count; i++) {
					AddUnlockItemList (param.containsType [i], param.containsId [i]);
				}
			}
		}

		// 商品とは無関係で，開放する条件を満たしたもの
		foreach (KeyValuePair< ProductInfo.Item.Contains, HashSet<int>> items in noProductUnlockItems) {
			foreach (int itemId in items.Value) {
				AddUnlockItemList (items.Key, itemId);
			}
		}
	}

	private void AddUnlockItemList (ProductInfo.Item.Contains type, int id)
	{
		if (!unlockItems.ContainsKey (type)) {
			unlockItems.Add (type, new HashSet<int> ());
		}
		unlockItems [type].Add (id);
	}
}
