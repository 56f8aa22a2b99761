/*
 * Runs the purchase confirmation popup for one product. Purchase fills the title and warnings,
 * shows one payment row per offered currency and its divider lines, then opens the popup through
 * the animator. A payment handler either spends coins or tickets at once, or starts a store
 * purchase and waits for its callback. On success the product is granted and saved, and a result
 * dialog follows. isShowing blocks a second Purchase until that dialog is dismissed or OnCancel
 * runs, and Init must supply the parser first.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class ShopPurchash : MonoBehaviour 
{
	/// <summary>
	/// The int value of each member indexes the purcash arrays, so Coin, Ticket and Money map to
	/// rows 0, 1 and 2.
	/// </summary>
	enum ConsumeType
	{
		Coin,
		Ticket,
		Money,
		None,
	}

	private const string AnimatorParam = "Enable";
	private const string TitleText = "「{0}」\nを購入しますか？";
	private const string SingleText = "※特売セット内、{0}\nに含まれている商品です。";
	private const string SetContainsBaught = "購入済み";
	private const string SetContainsBuy = "未購入";
	private const string SetContainsTitle = "※このセットには\n{0}が含まれています。";

	/// <summary>
	/// Voice played after a successful purchase.
	/// </summary>
	private const int SuccessVoiceId = 91;				// 購入成功時のボイス
	private const int SuccessMotionIdMin = 41;			// 購入成功時のモーションID（これ以上）
	private const int SuccessMotionIdMax = 42;			// 購入成功時のモーションID（これ以下）

	[SerializeField]
	Animator	animator;
	ShopParser	parser;

	[SerializeField]
	GameObject	lawDialog;
	[SerializeField]
	RectTransform	layoutRoot;
	[SerializeField]
	TextMeshProUGUI	title;
	[SerializeField]
	GameObject[]	purcashParent;
	[SerializeField]
	TextMeshProUGUI[]	purcashTitle;
	[SerializeField]
	TextMeshProUGUI[]	purcashValue;
	[SerializeField]
	Button[]	purcashButton;
	[SerializeField]
	GameObject[]	lines;

	bool	isShowing = false;
	public bool	IsShowing
	{
		get
		{
			return this.isShowing;
		}
	}
	bool	isExecuting = false;
	ProductInfo.Table.TableParam	product = null;
	[SerializeField]
	Graphic ovarlay;
	[SerializeField]
	UnityEvent	onPurchase;

	[SerializeField]
	GameObject	singleWarn;
	[SerializeField]
	TextMeshProUGUI	singleWarnText;
	[SerializeField]
	GameObject	setWarn;
	[SerializeField]
	TextMeshProUGUI	setWarnText;
	[SerializeField]
	Transform	setWarnParent;
	[SerializeField]
	GameObject	setWarnPrefab;
	List<ShopIncItem>	setWarnItems = new List<ShopIncItem>();

	[SerializeField]
	CharacterLoader	charaLoader;
	[SerializeField]
	ClosetLipSync	lipSync;

	/// <summary>
	/// Updating the animator right away applies the new state in this frame, before the layout
	/// rebuild in Purchase.
	/// </summary>
	private void Enable()
	{
		this.animator.SetBool( AnimatorParam, true);
		this.animator.Update( Time.deltaTime);
	}
	private void	Disable()
	{
		this.animator.SetBool( AnimatorParam, false);
	}

	public void EnableLaw()
	{
		this.lawDialog.HxSetActive( true);
	}
	public void DisableLow()
	{
		this.lawDialog.HxSetActive( false);
	}

	public void Init( ShopParser parser)
	{
		this.parser = parser;
		this.ovarlay.enabled = false;
	}

	/// <summary>
	/// 購入フローはじめ　小窓起動
	/// </summary>
	public void	Purchase( ProductInfo.Table.TableParam product)
	{
		// Ignores calls while a popup or its result dialog is still open.
		if( this.isShowing)
		{
			return;
		}
		this.isShowing = true;
		this.product = product;

		ProductData productData = SingletonMono<SaveSystem>.Instance.SaveData.ProductData;
		ItemData itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;

		this.singleWarn.HxSetActive( false);
		this.setWarn.HxSetActive( false);
		// A product with one content warns when that item also comes in other products. For
		// example, an item shared with a set "S" lists "S". At least one content entry is
		// required, since index 0 is read directly.
		if( product.containsType.Length <= 1)
		{
			var containProducts = this.parser.IncContains( product.containsType[0] ,product.containsId[0]);
			if( containProducts.Count > 1)
			{
				string		productNames = string.Empty;
				foreach( var setProduct in containProducts)
				{
					if( product != setProduct)
					{
						productNames += $"\n「{setProduct.name}」";
					}
				}

				this.singleWarnText.text = string.Format( SingleText, productNames);
				this.singleWarn.HxSetActive( true);
			}
		}
		else
		{
			// Sets split their contents into owned and not-owned names; the warning block appears
			// only if something is already owned.
			List<string>	hasContainsNameList = new List<string>();
			List<string>	unHasContainsNameList = new List<string>();
			for( int i = 0, length = product.containsType.Length; i < length;++i)
			{
				ProductInfo.Item.Contains	contains = product.containsType[i];
				int	containsId = product.containsId[i];
				string containsName = this.parser.GetContainsNameToTag( contains, containsId);
				if( productData.HasItemUnlockKey( contains, containsId))
				{
					hasContainsNameList.Add( containsName);
				}
				else
				{
					unHasContainsNameList.Add( containsName);
				}
			}
			if( hasContainsNameList.Count > 0)
			{
				this.setWarn.HxSetActive( true);
				Color	color = Singleton<SkinSystem>.Instance.GetColor( SkinInfo.Types.Color.Warn_main);
				string	colorCode = "#" + ColorUtility.ToHtmlStringRGB( color);
				string	tagS = "<color=" + colorCode + ">";
				string	tagE = "</color>";
				string	hasItem = $"{tagS}購入済みのアイテム{tagE}";

				this.setWarnText.text = string.Format( SetContainsTitle, hasItem);

				int	contentsCount = hasContainsNameList.Count + unHasContainsNameList.Count;
				// Warning rows are pooled: the pool only grows, and rows beyond this product's
				// count are disabled below.
				while( this.setWarnItems.Count < contentsCount)
				{
					this.setWarnItems.Add( Instantiate( this.setWarnPrefab, this.setWarnParent, false).GetComponent<ShopIncItem>());
				}

				int	warnItemIdx = 0;
				for( int i = 0, length = hasContainsNameList.Count; i < length;++i)
				{
					// Only the first row of each group gets the group label, so each header
					// appears once.
					this.setWarnItems[warnItemIdx].Enable( (i==0)? SetContainsBaught : string.Empty, hasContainsNameList[i], true);
					++warnItemIdx;
				}
				for( int i = 0, length = unHasContainsNameList.Count; i < length;++i)
				{
					this.setWarnItems[warnItemIdx].Enable( (i==0)? SetContainsBuy : string.Empty, unHasContainsNameList[i], false);
					++warnItemIdx;
				}

				for( int i = warnItemIdx, length = this.setWarnItems.Count; i < length;++i)
				{
					this.setWarnItems[i].Disable();
				}
			}
		}





		this.title.text = string.Format( TitleText, product.name);

		// Each call shows or hides one payment row; the divider logic below depends on the
		// resulting active states.
		this.ChangeUI( product, ConsumeType.Coin);
		this.ChangeUI( product, ConsumeType.Ticket);
		this.ChangeUI( product, ConsumeType.Money);

		// 区切り線の調整
		for( int i = 0, last = this.purcashParent.Length-1; i < last; ++i)
		{
			this.lines[i].HxSetActive( false);
			if( this.purcashParent[i].activeSelf == true)
			{
				// 上から順番に見ていって、そこから下が有効になっている時
				for( int j = i+1, max = this.purcashParent.Length; j < max; ++j)
				{
					if( this.purcashParent[j].activeSelf == true)
					{
						// 本当に下が有効になっていた
						this.lines[i].HxSetActive( true);
						break;
					}
				}
			}
		}

		this.Enable();

		// Forces the layout to use the rows just toggled, in the same frame as Enable.
		LayoutRebuilder.ForceRebuildLayoutImmediate( this.layoutRoot);
	}

	/// <summary>
	/// Shows a row for each offered currency and enables its button only when the player can pay.
	/// The Money row also puts the store price into its title.
	/// </summary>
	private void	ChangeUI( ProductInfo.Table.TableParam product, ConsumeType type)
	{
		int	index = (int)type;
		if( this.IncConsumeType( product, type) == true)
		{
			this.purcashParent[index].HxSetActive( true);
			this.purcashValue[index].text = this.ValueConsumeType( product, type);
			if( type == ConsumeType.Money)
			{
				// お金の場合はタイトルに価格を表示する
				this.purcashTitle[index].text = this.ValueConsumeType( product, type) +"で購入";
			}

			bool	cansumeType = this.CanConsumeType( product, type);
			
			this.purcashButton[index].interactable = cansumeType;
			SkinImage skinImage = this.purcashButton[index].GetComponentInChildren<SkinImage>();
			if( skinImage)
			{
				skinImage.Change( (SkinInfo.Types.Image)((cansumeType == true)? 4 : 14));
			}
			SkinColor skinColor = this.purcashButton[index].GetComponentInChildren<SkinColor>();
			if( skinColor)
			{
				skinColor.Change( (SkinInfo.Types.Color)((cansumeType == true)? 1 : 5));
			}
		}
		else
		{
			this.purcashParent[index].HxSetActive( false);
		}
	}

	/// <summary>
	/// A negative coin or ticket price means that currency is not offered, while 0 is offered.
	/// Money needs a store id that IAPSystem recognises.
	/// </summary>
	private bool IncConsumeType( ProductInfo.Table.TableParam product, ConsumeType type)
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		ItemData itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
		switch( type)
		{
		case ConsumeType.Coin:
			return (product.coin >= 0);
		case ConsumeType.Ticket:
			return (product.ticket >= 0);
		case ConsumeType.Money:
			if( string.IsNullOrEmpty( product.storeId)==false && SingletonMono<IAPSystem>.Instance.CheckProduct( product.storeId))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	private bool CanConsumeType( ProductInfo.Table.TableParam product, ConsumeType type)
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		ItemData itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
		switch( type)
		{
		case ConsumeType.Coin:
			// Passes the negated price to IsAddItem to test whether that amount can come off the
			// balance.
			return ((product.coin >= 0) && (itemData.IsAddItem( ItemInfo.Item.ID.Coin, -product.coin)));
		case ConsumeType.Ticket:
			return ((product.ticket >= 0) && (itemData.IsAddItem( ItemInfo.Item.ID.Ticket, -product.ticket)));
		case ConsumeType.Money:
			if( string.IsNullOrEmpty( product.storeId)==false && SingletonMono<IAPSystem>.Instance.CheckProduct( product.storeId))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	private string ValueConsumeType( ProductInfo.Table.TableParam product, ConsumeType type)
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		ItemData itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
		switch( type)
		{
		case ConsumeType.Coin:
			return product.coin.ToString();
		case ConsumeType.Ticket:
			return product.ticket.ToString();
		case ConsumeType.Money:
			if( string.IsNullOrEmpty( product.storeId)==false)
			{
				return SingletonMono<IAPSystem>.Instance.GetPriceString( product.storeId);
			}
			return string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Deducts coins before granting the product. isShowing stays set until the success dialog is
	/// dismissed.
	/// </summary>
	public void OnConsumeCoin()
	{
		this.isExecuting = true;

		SingletonMono<SaveSystem>.Instance.SaveData.ItemData.AddItem( ItemInfo.Item.ID.Coin, -this.product.coin);
		this.OnSuccess();
		this.Disable();
	}

	public void OnConsumeTicket()
	{
		this.isExecuting = true;

		SingletonMono<SaveSystem>.Instance.SaveData.ItemData.AddItem( ItemInfo.Item.ID.Ticket, -this.product.ticket);
		this.OnSuccess();
		this.Disable();
	}

	/// <summary>
	/// Hides the popup and enables the overlay for the duration of the store purchase; the callback
	/// hides the overlay again.
	/// </summary>
	public void OnConsumeBilling()
	{
		this.isExecuting = true;

		this.Disable();
		this.ovarlay.enabled = true;
		SingletonMono<IAPSystem>.Instance.BuyProduct( this.product.storeId, this.OnConsumeBillingFinish);
	}

	private void OnConsumeBillingFinish( bool success)
	{
		if( success)
		{
			this.OnSuccess();
		}
		else
		{
			// 失敗時
			this.OnError();
		}
		this.ovarlay.enabled = false;
	}

	/// <summary>
	/// Clears isShowing so a new Purchase can open the popup.
	/// </summary>
	public void OnCancel()
	{
		this.Disable();
		this.ovarlay.enabled = false;
		this.isShowing = false;
	}

	/// <summary>
	/// Grants the product and saves synchronously before the dialog appears.
	/// </summary>
	private void OnSuccess()
	{
		// 付与
		SingletonMono<SaveSystem>.Instance.SaveData.ProductData.AddProduct( this.product.id);

		// セーブ
		SingletonMono<SaveSystem>.Instance.SaveSync();

		SingletonMono<DialogSystem>.Instance.Show(
			"購入しました"
			, "OK"
			, (int v)=>{
				// These flags are cleared only when the dialog is dismissed, so the shop cannot
				// start another purchase while it is up.
				this.isShowing = false;
				this.isExecuting = false;
				this.onPurchase.Invoke();
				// Random.Range with ints excludes its upper bound, so the +1 makes both 41 and 42
				// possible.
				charaLoader.Linker.Animator.SetInteger( "SelectNo", Random.Range( SuccessMotionIdMin, SuccessMotionIdMax+1));
				charaLoader.Linker.Animator.SetTrigger("Talk");
				lipSync.Play( SuccessVoiceId);
			}
			, DialogSystem.Layout.Title
			, 0
		);
	}
	/// <summary>
	/// On a failed store purchase, only the flags are reset, once the player dismisses the error
	/// dialog; nothing is granted or deducted.
	/// </summary>
	private void OnError()
	{
		SingletonMono<DialogSystem>.Instance.Show(
			"購入に失敗しました"
			, "OK"
			, (int v)=>{
				this.isShowing = false;
				this.isExecuting = false;
			}
			, DialogSystem.Layout.Title
			, 0
		);

	}

	private void OnExit()
	{
	}
}
