/*
 * Shows a reward dialog whose body is the result text followed by a line for each positive gain:
 * coins, tickets, sync rate and each extra item. IsShow is set before the dialog opens. It is
 * cleared in the close handler before the caller's callback runs, or by Disable.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// 獲得報酬のダイアログ
/// </summary>
public class GetItemResult : MonoBehaviour
{
	[SerializeField]
	private DialogUI dialog;

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool IsShow { get; private set; }

	public void Show(ItemResult result, string title, string[] buttons, DialogSystem.SelectCallback cb)
	{
		var itemData = SingletonMono<SaveSystem>.Instance.SaveData.ItemData;
		var text = new StringBuilder(result.Text);
		AppendLine(text, itemData.GetItemName(ItemInfo.Item.ID.Coin), result.LastCoin);
		AppendLine(text, itemData.GetItemName(ItemInfo.Item.ID.Ticket), result.LastTicket);
		AppendLine(text, "シンクロ率", result.LastSync);
		foreach (var item in result.Items)
		{
			AppendLine(text, itemData.GetItemName(item.Key), item.Value.LastValue);
		}

		IsShow = true;
		dialog.Initialize((v) =>
		{
			IsShow = false;
			cb(v);
		}, null);
		dialog.Show(new string[] { title, text.ToString() }, buttons);
	}

	public void Disable()
	{
		IsShow = false;
		dialog.gameObject.SetActive(false);
	}

	private static void AppendLine(StringBuilder text, string name, int value)
	{
		if (value > 0)
		{
			// For example, value 3 for coins appends a new line reading the coin name and " +3";
			// zero or negative values append nothing.
			text.Append("\n").Append(name).Append(" +").Append(value);
		}
	}
}
