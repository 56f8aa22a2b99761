/*
 * Represents one notepad memo and packs it into a fixed-width string: an 11-character header
 * holding the end date, two flags and the tab, then the free text. Deserialize reads the same
 * offsets back. The creation time is passed in separately, and the ID is set only through SetID;
 * neither is stored in the string.
 */
using System;

// メモ帳にあるメモ一つ分のデータ
public class MemoData
{
	public bool isChecked; // 完了かどうか 
	public bool isEnableEndDate; // 終了年月日を設定する or メモ
	public int endYear;
	public int endMonth;
	public int endDay;
	public int tabIndex; // どの種類のメモか
	public System.DateTime creationTime; // 作成時刻

	public string memoText = string.Empty;

	// IDはnull不可
	private Guid id = Guid.Empty;
	public Guid ID
	{
		get { return id; }
	}

	// setter
	public void SetID (Guid id) { this.id = id; }

	public MemoData ()
	{
	}

	/// <summary>
	/// Example: endYear 5, endMonth 3, endDay 9, checked, end date on, tab 2 and text "milk" give
	/// "00050309112milk". A tabIndex outside 0–9 writes more than one character and moves every
	/// later offset.
	/// </summary>
	public static string Serialize (MemoData memoData)
	{
		// 4桁: 終了年
		// 2桁: 終了月
		// 2桁: 終了日
		// 1桁: isChecked
		// 1桁: isEnableEndDate bool
		// 1桁: tabIndex int
		string text = memoData.endYear.ToString ("0000")
		              + memoData.endMonth.ToString ("00")
		              + memoData.endDay.ToString ("00")
		              + (memoData.isChecked ? "1" : "0")
		              + (memoData.isEnableEndDate ? "1" : "0")
		              + memoData.tabIndex.ToString ("0")
		              + memoData.memoText;

		return text;
	}

	public static MemoData Deserialize (string formattedMemoData, System.DateTime creationTime)
	{

		// Substring throws for input shorter than 11 characters. That happens before the try
		// block, so the exception reaches the caller.
		string endYear = formattedMemoData.Substring (0, 4);
		string endMonth = formattedMemoData.Substring (4, 2);
		string endDay = formattedMemoData.Substring (6, 2);
		string isChecked = formattedMemoData.Substring (8, 1);
		string isEnableEndDate = formattedMemoData.Substring (9, 1);
		string tabIndex = formattedMemoData.Substring (10, 1);

		string loadedMemoText = formattedMemoData.Substring (11);

		MemoData memoData = new MemoData ();

		// A parse failure is swallowed. Fields set before the failure keep their values, and later
		// ones, including memoText and creationTime, stay at their defaults.
		try {
			memoData.endYear = Int32.Parse (endYear);
			memoData.endMonth = Int32.Parse (endMonth);
			memoData.endDay = Int32.Parse (endDay);
			// Any character other than "1" reads as false.
			memoData.isChecked = (isChecked == "1") ? true : false; // "1": true,  * : false
			memoData.isEnableEndDate = (isEnableEndDate == "1") ? true : false; // "1": true,  * : false
			memoData.tabIndex = Int32.Parse (tabIndex);
			memoData.memoText = loadedMemoText;

			memoData.creationTime = creationTime;
		} catch {
		}

		return memoData;
	}
}
