/*
 * One selectable closet icon. Init loads its sprite from Resources under Icon/, shows each bonus
 * label only when the bonus is positive, and stores its index so that the button passes that index
 * back to the owner's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// クロゼットのアイテム一つ（レベルアップで貰えるものの表示にも使います）
/// </summary>
public class ClosetSubSelectorItem : MonoBehaviour
{
	private const string BonusFormat = "+{0}%";

	[SerializeField, Rename("アイコン")]
	private Image icon;

	[SerializeField, Rename("選択中")]
	private GameObject selectUi;

	[SerializeField, Rename("コインボーナス")]
	private TextMeshProUGUI coinBonus;

	[SerializeField, Rename("シンクロボーナス")]
	private TextMeshProUGUI syncBonus;

	[SerializeField, Rename("経験値ボーナス")]
	private TextMeshProUGUI expBonus;

	private int no;
	private Action<int> onSelect;

	public void Init(int no, string icon, Action<int> onSelect, int coin, int sync, int exp)
	{
		this.no = no;
		this.onSelect = onSelect;
		// Resources.Load returns null for a missing icon name, which leaves the image without a
		// sprite.
		this.icon.sprite = Resources.Load<Sprite>("Icon/" + icon);
		SetBonus(coinBonus, coin);
		SetBonus(syncBonus, sync);
		SetBonus(expBonus, exp);
	}

	private void SetBonus(TextMeshProUGUI tmp, int value)
	{
		// A bonus of 5 shows as "+5%"; a bonus of 0 or less still gets its text, but the label is
		// hidden.
		tmp.text = string.Format(BonusFormat, value);
		tmp.gameObject.HxSetActive(value > 0);
	}

	/// <summary>
	/// アイテムのボタン
	/// </summary>
	public void OnSelect()
	{
		// Does nothing if Init has not supplied a callback.
		if (onSelect != null)
		{
			onSelect(no);
		}
	}

	/// <summary>
	/// 選択中の印
	/// </summary>
	public void SetSelect(bool select)
	{
		selectUi.HxSetActive(select);
	}

	public void Enable()
	{
		gameObject.HxSetActive(true);
	}

	public void Disable()
	{
		gameObject.HxSetActive(false);
	}
}
