/*
 * Builds the shop's catalogue state from four asset tables loaded through the shared LoadSystem.
 * Load queues an async job that fills the closet level map, and LoadEnd indexes clothes, runs the
 * other init steps and then Reset. Reset sorts every product into buyable, owned or fully unlocked
 * groups and fills the per-category display lists. It also builds a reverse index from each
 * contained item to the products that include it. The lookup methods read only these caches, so
 * they are only valid after LoadEnd has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopParser :ClosetParserBase
{
	private const string ProductAssetPath = "Assets/ProductInfo";
	private const string ClothesAssetPath = "Assets/ClothesInfo";
	private const string FuncAssetPath = "Assets/FunctionInfo";
	private const string ClosetLevelAssetPath = "Assets/ClosetLevelInfo";

	/// <summary>
	/// Kept as fields so the polling lambda in Load can check completion across frames and LoadEnd
	/// can still read the function table afterwards.
	/// </summary>
	private ResourceRequest clothesLoadReq;
	private ResourceRequest productLoadReq;
	private ResourceRequest functionLoadReq;
	private ResourceRequest closetLevelReq;

	ProductInfo	productInfo;
	/// <summary>
	/// Indexed by the product's category cast to int; each inner list holds the buyable products
	/// first, then owned ones, then fully unlocked ones.
	/// </summary>
	List<List<ProductInfo.Table.TableParam>>	showProducts = new List<List<ProductInfo.Table.TableParam>>();

	HashSet<int>	buyProducts = new HashSet<int>();
	HashSet<int>	hasProducts = new HashSet<int>();
	HashSet<int>	alreadyProducts = new HashSet<int>();
	/// <summary>
	/// One dictionary per Contains kind, indexed by that enum cast to int, mapping an item id to
	/// every product that includes the item.
	/// </summary>
	List<Dictionary<int,HashSet<ProductInfo.Table.TableParam>>>	containsTable;

	ClothesInfo clothesInfo;
	Dictionary<int,ClothesInfo.Table.TableParam> clothes = new Dictionary<int, ClothesInfo.Table.TableParam>();
	/// <summary>
	/// Only clothes that are either not locked or unlocked in the save data, grouped by clothing
	/// type; rebuilt on each call to UpdateCanClothes.
	/// </summary>
	Dictionary<ClothesInfo.Types.Type, List<ClothesInfo.Table.TableParam>>	canClothesByType = new Dictionary<ClothesInfo.Types.Type, List<ClothesInfo.Table.TableParam>>();

	Dictionary<int, ClosetLevelInfo.Table.TableParam> closetLevels = new Dictionary<int, ClosetLevelInfo.Table.TableParam>();

	public ClothesInfo	ClothesInfo
	{
		get
		{
			return this.clothesInfo;
		}
	}
	public ProductInfo	ProductInfo
	{
		get
		{
			return this.productInfo;
		}
	}
	public List<List<ProductInfo.Table.TableParam>> ShowProducts
	{
		get
		{
			return this.showProducts;
		}
	}

	enum ShowState
	{
		None,		// 表示しない
		Buy,		// 購入できる
		Has,		// すでに持っている
		Already,	// 購入済み
	}

	/// <summary>
	/// Registers a start step that issues all four async loads and a poll step that returns false
	/// until every request is done. On the frame all are done, it casts the assets and fills
	/// closetLevels. A duplicate level value makes Dictionary.Add throw.
	/// </summary>
	public void Load()
	{
		SingletonMono<LoadSystem>.Instance.AddLoadJob(
			new LoadFuncData (
				()=>{
					this.clothesLoadReq	= Resources.LoadAsync(ClothesAssetPath);
					this.productLoadReq	= Resources.LoadAsync(ProductAssetPath);
					this.functionLoadReq	= Resources.LoadAsync(FuncAssetPath);
					this.closetLevelReq	= Resources.LoadAsync(ClosetLevelAssetPath);
				}
				, ()=>{
					if( this.clothesLoadReq.isDone == false
						||this.productLoadReq.isDone == false
						||this.functionLoadReq.isDone == false
						||this.closetLevelReq.isDone == false
					)
					{
						return false;
					}
					// ロード完了時
					this.clothesInfo	= this.clothesLoadReq.asset as ClothesInfo;
					this.productInfo	= this.productLoadReq.asset as ProductInfo;

					ClosetLevelInfo info = this.closetLevelReq.asset as ClosetLevelInfo;
					foreach( var param in info.TableSheet.Param)
					{
						this.closetLevels.Add( param.level, param);
					}

					return	true;
				}
			)
		);

		// LoadEnd runs after the load job completes, which is when the assets read by the init
		// steps are available.
		SingletonMono<LoadSystem>.Instance.AddLoadEndCallBack( this.LoadEnd, -1);
	}

	private void LoadEnd()
	{
		this.InitClothes();
		this.InitSkins();
		FunctionInfo funcInfo = this.functionLoadReq.asset as FunctionInfo;
		this.InitFunctions( funcInfo);
		// Must come last: Reset reads productInfo and the save data to build the display and
		// contents tables.
		this.Reset();
	}
	private void InitClothes()
	{
		foreach( var clothesParam in this.clothesInfo.TableSheet.Param)
		{
			this.clothes.Add( clothesParam.id, clothesParam);
		}

		// Reset calls this again through UpdateCanCollection; the Clear at its start makes the
		// repeat a full rebuild, not a duplicate fill.
		this.UpdateCanClothes();
	}

	/// <summary>
	/// Public so callers can recompute shop groupings and available collections after the save data
	/// changes.
	/// </summary>
	public void	Reset()
	{
		this.ResetBuyProduct();
		this.UpdateCanCollection();
	}
	private void UpdateCanCollection()
	{
		this.UpdateCanClothes();
		this.UpdateCanSkins();
		this.UpdateCanFuncs();
	}

	private void UpdateCanClothes()
	{
		this.canClothesByType.Clear();

		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		foreach( var cloth in this.clothesInfo.TableSheet.Param)
		{
			// An item is available when the table leaves it unlocked or the save holds its unlock
			// key.
			if( cloth.isLock == false || saveData.ProductData.HasItemUnlockKey( ProductInfo.Item.Contains.Clothes, cloth.id))
			{
				ClothesInfo.Types.Type	type = cloth.type;
				if( this.canClothesByType.ContainsKey( type) == false)
				{
					this.canClothesByType.Add( type, new List<ClothesInfo.Table.TableParam>());
				}

				this.canClothesByType[type].Add(cloth);
			}
		}
	}

	/// <summary>
	/// Recomputes the four product groupings from scratch. productsById.Add throws if two table
	/// rows share an id.
	/// </summary>
	private void ResetBuyProduct()
	{
		IAPSystem iapSys = SingletonMono<IAPSystem>.Instance;
		SaveData	saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		ProductData	productData = saveData.ProductData;
		Dictionary<int, ProductInfo.Table.TableParam> productsById = new Dictionary<int, ProductInfo.Table.TableParam>();
		foreach (var product in this.productInfo.TableSheet.Param)
		{
			productsById.Add( product.id, product);
		}

		this.showProducts.Clear();
		this.buyProducts.Clear();
		this.hasProducts.Clear();
		this.alreadyProducts.Clear();
		foreach (var product in productsById.Values)
		{
			ShowState	showState = ShowState.None;
			// Owning the product itself short-circuits the checks below, so owned products are
			// never hidden.
			if( productData.HasProduct(product.id))
			{
				// 購入した商品
				showState = ShowState.Has;
			}
			else
			{
				// 購入可能かチェック
				int i;
				int length;
				// Any content the save has not unlocked makes the product buyable. If the loop
				// ends without a break, every content is already unlocked, or there are none, and
				// the product counts as Already.
				for( i = 0, length = product.containsType.Length; i < length;++i)
				{
					ProductInfo.Item.Contains contains = product.containsType[i];
					if( productData.HasItemUnlockKey( contains, product.containsId[i]) == false)
					{
						showState = ShowState.Buy;
						break;
					}
				}
				if( i >= length)
				{
					showState = ShowState.Already;
				}

				// リリース前の商品は表示しない
				if( iapSys.IsInitialized == false
					&& string.IsNullOrEmpty( product.storeId) == false
					&& product.ticket < 0
					&& product.coin < 0
				)
				{
					showState = ShowState.None;
				}

				// Locked products, or products whose unlockLevel exceeds the relation level, are
				// hidden unless all their contents are already unlocked. For example, unlockLevel
				// 5 at relation level 3 hides a Buy product but keeps an Already one.
				if( product.isLock || product.unlockLevel > saveData.CharacterData.RelationLevel)
				{
					// 未購入アイテムは隠す
					if( showState != ShowState.Already)
					{
						showState = ShowState.None;
					}
				}
			}

			if( showState == ShowState.Buy)
			{
				this.buyProducts.Add( product.id);
			}
			else if( showState == ShowState.Has)
			{
				this.hasProducts.Add( product.id);
			}
			else if( showState == ShowState.Already)
			{
				this.alreadyProducts.Add( product.id);
			}
			if( showState != ShowState.None)
			{
				int	index = (int)product.type;
				// Grows the outer list up to this category's index so the group loops can index it
				// directly. For example, a first shown product of category 2 creates lists 0, 1
				// and 2, and the lower ones may stay empty.
				while( this.showProducts.Count <= index)
				{
					this.showProducts.Add( new List<ProductInfo.Table.TableParam>());
				}
			}
		}
		// The three passes run in this order so each category list reads buyable, then owned, then
		// already unlocked.
		foreach( var productId in this.buyProducts)
		{
			var product = productsById[productId];
			this.showProducts[(int)product.type].Add( product);
		}
		foreach( var productId in this.hasProducts)
		{
			var product = productsById[productId];
			this.showProducts[(int)product.type].Add( product);
		}
		foreach( var productId in this.alreadyProducts)
		{
			var product = productsById[productId];
			this.showProducts[(int)product.type].Add( product);
		}

		this.containsTable = new List<Dictionary<int, HashSet<ProductInfo.Table.TableParam>>>();
		// One table per Contains kind; a containsType cast to 3 or more would fall outside this
		// list.
		for( int i = 0; i < 3;++i)
		{
			this.containsTable.Add( new Dictionary<int, HashSet<ProductInfo.Table.TableParam>>());
		}
		// Indexes every product, including hidden ones, so the index covers all products that
		// include an item.
		foreach( var product in productsById.Values)
		{
			for( int i = 0, length = product.containsType.Count(); i < length;++i)
			{
				var containTable = this.containsTable[(int)product.containsType[i]];
				var containId = product.containsId[i];
				
				if( containTable.ContainsKey( containId) == false)
				{
					containTable.Add( containId, new HashSet<ProductInfo.Table.TableParam>());
				}
				containTable[containId].Add(product);
			}
		}
	}

	public bool IsBuyProducts( int productId)
	{
		return this.buyProducts.Contains(productId);
	}

	public bool IsHasProducts( int productId)
	{
		return this.hasProducts.Contains(productId);
	}

	public bool IsAlreadyProducts( int productId)
	{
		return this.alreadyProducts.Contains(productId);
	}

	/// <summary>
	/// Returns every product that includes the given item, or null when no product does.
	/// </summary>
	public HashSet<ProductInfo.Table.TableParam>	IncContains(ProductInfo.Item.Contains contains, int id)
	{
		var	checkTable = this.containsTable[(int)contains];
		if( checkTable.ContainsKey( id))
		{
			return checkTable[id];
		}
		return	null;
	}

	public override ClosetLevelInfo.Table.TableParam GetClosetLevelInfo(int level)
	{
		if( this.closetLevels.ContainsKey(level))
		{
			return this.closetLevels[level];
		}
		return null;
	}
	public override int	GetClosetLevelMax()
	{
		// Max throws on an empty sequence, so this needs at least one closet level row loaded.
		return this.closetLevels.Keys.Max();
	}

	/// <summary>
	/// Counts only available clothes, summed across all type groups.
	/// </summary>
	public override int	GetClothesCount()
	{
		int	count = 0;
		foreach( var cloth in this.canClothesByType)
		{
			count += cloth.Value.Count;
		}
		return	count;
	}
	public override ClothesInfo.Table.TableParam GetCloth( int clothId)
	{
		// The indexer throws KeyNotFoundException for an id not in the clothes table.
		return this.clothes[clothId];
	}
	public ClothesInfo.InnerTypes.InnerType GetClothesInnerType( int id)
	{
		return this.clothes[id].innerType;
	}
	public SkinInfo.Data.DataParam GetSkin( int skinId)
	{
		return Singleton<SkinSystem>.Instance.SkinInfo[skinId];
	}
	public FunctionInfo.Table.TableParam GetFunction( int funcId)
	{
		return this.functions[funcId];
	}

	public string GetContainsName(ProductInfo.Item.Contains contains, int id)
	{
		if( contains == ProductInfo.Item.Contains.Clothes)
		{
			return this.GetCloth(id).name;
		}
		else if( contains == ProductInfo.Item.Contains.Skin)
		{
			return this.GetSkin( id).name;
		}
		else if( contains == ProductInfo.Item.Contains.Function)
		{
			return this.GetFunction( id).name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Prefixes the item name with its category name in 【】 brackets, with newlines in the category
	/// replaced by '/'. For example, a type name "A\nB" and a cloth "C" give "【A/B】C". Skins use
	/// the Skin type's row and functions the Voice type's row. Any other kind returns an empty
	/// string.
	/// </summary>
	public string GetContainsNameToTag(ProductInfo.Item.Contains contains, int id)
	{
		string	containsName = string.Empty;
		if( contains == ProductInfo.Item.Contains.Clothes)
		{
			ClothesInfo.Table.TableParam cloth = this.GetCloth(id);
			containsName = $"【{this.clothesInfo.TypesSheet.Param[(int)cloth.type].name}】";
			containsName = containsName.Replace( '\n', '/');
			containsName += cloth.name;
		}
		else if( contains == ProductInfo.Item.Contains.Skin)
		{
			containsName = $"【{this.clothesInfo.TypesSheet.Param[(int)ClothesInfo.Types.Type.Skin].name}】";
			containsName = containsName.Replace( '\n', '/');
			containsName += this.GetSkin( id).name;
		}
		else if( contains == ProductInfo.Item.Contains.Function)
		{
			containsName = $"【{this.clothesInfo.TypesSheet.Param[(int)ClothesInfo.Types.Type.Voice].name}】";
			containsName = containsName.Replace( '\n', '/');
			containsName += this.GetFunction( id).name;
		}
		return containsName;
	}

	public int	GetProductCount( ProductInfo.Types.Category type)
	{
		// Categories beyond the outer list have no shown products, so they report 0 instead of
		// throwing.
		return ((int)type < this.showProducts.Count) ? this.showProducts[(int)type].Count : 0;
	}
}
