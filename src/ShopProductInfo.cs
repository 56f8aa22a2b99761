/*
 * Shows a shop product's coin count, ticket count and store price. Each field shows either its
 * value in the enabled text color or a dash in the disabled color. Awake calls Set with zero
 * counts and an empty store id, so every field starts disabled until real values are set.
 */
using UnityEngine;
using TMPro;

public class ShopProductInfo : MonoBehaviour 
{
	const string DesableText = "-";
	const SkinInfo.Types.Color EnableColor = SkinInfo.Types.Color.Text_main;
	const SkinInfo.Types.Color DisableColor = SkinInfo.Types.Color.Deactive_main;
	[SerializeField]
	TextMeshProUGUI	coinNum		= null;
	[SerializeField]
	TextMeshProUGUI	ticketNum	= null;
	[SerializeField]
	TextMeshProUGUI	moneyNum	= null;

	[SerializeField]
	SkinColor coinColor;
	[SerializeField]
	SkinColor ticketColor;
	[SerializeField]
	SkinColor moneyColor;

	private void Awake()
	{
		this.Set( 0, 0, string.Empty);
	}

	public void	Set( int coin, int ticket, string storeId)
	{
		if( coin > 0)
		{
			this.coinNum.text = $"{coin}";
			this.coinColor.Change( EnableColor);
		}
		else
		{
			this.coinNum.text = DesableText;
			this.coinColor.Change( DisableColor);
		}
		if( ticket > 0)
		{
			this.ticketNum.text = $"{ticket}";
			this.ticketColor.Change( EnableColor);
		}
		else
		{
			this.ticketNum.text = DesableText;
			this.ticketColor.Change( DisableColor);
		}

		IAPSystem iapSys = SingletonMono<IAPSystem>.Instance;
		// The price appears only when the IAP system reports it is initialized and returns a
		// non-empty string; otherwise the money field shows the dash.
		string priceStr = SingletonMono<IAPSystem>.Instance.GetPriceString( storeId);
		if( iapSys.IsInitialized && string.IsNullOrEmpty( priceStr) == false)
		{
			this.moneyNum.text = $"{priceStr}";
			this.moneyColor.Change( EnableColor);
		}
		else
		{
			this.moneyNum.text = DesableText;
			this.moneyColor.Change( DisableColor);
		}
	}
}
