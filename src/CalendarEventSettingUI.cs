/*
 * Drives the calendar panel that creates or edits one event for a given day. Open fills the name
 * field, stamp icon, end-date and weekly toggles and four hour/minute scrolls, either with
 * defaults or from an existing event, and hides the main calendar UI. While the panel is open,
 * Update flags an end time earlier than the start time. OnBack and OnSave compare the fields with
 * the event to decide whether to confirm discarding or to store the event through CalendarSystem.
 * Close reverses Open and refreshes the month item and event viewer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CalendarEventSettingUI : MonoBehaviour
{
	private const int StartIconID = 74;

	public CalendarMainUI mainUI;

	public StampViewer stampViewer;

	public EventViewer eventViewer;

	public CalendarUITweenManager UITweenManager;

	public GameObject deleteButtonParent;

	public TMP_InputField inputField;

	public RawImage iconImage;

	public CalendarEventYesNoToggle endDateButton;

	public VerticalScroll startTimeHour;

	public VerticalScroll startTimeMinute;

	public VerticalScroll endTimeHour;

	public VerticalScroll endTimeMinute;

	public GameObject warningObject;

	public CalendarEventYesNoToggle everyWeekButton;

	public StampInfo stampInfo;

	public CalendarMonthItem monthItem;

	public SoundSe selectedSE;

	public SoundSe closeSE;

	public GameObject backObject;

	private readonly string[] YesNoButtons = new string[]
	{
		"はい",
		"いいえ"
	};

	/// <summary>
	/// The event being edited; it is null while creating, and in that case OnSave fills a new
	/// instance.
	/// </summary>
	private CalendarEventStoreData.EventData eventData;

	/// <summary>
	/// Set by CheckUpdate; true whenever the fields differ from eventData or no event exists yet.
	/// </summary>
	private bool isUpdated;

	private bool isCreateMode;

	private bool isOpen;

	private int year;

	private int month;

	private int day;

	private int hourSpan;

	private int minuteSpan;

	/// <summary>
	/// Combined stamp index, equal to the list number times StampCountPerList plus the position in
	/// that list; -1 means no stamp and clears the icon.
	/// </summary>
	private int iconID = -1;

	public void Open(int year, int month, int day, CalendarEventStoreData.EventData eventData = null)
	{
		this.isOpen = true;
		this.mainUI.IsOpen = false;
		this.eventData = eventData;
		this.year = year;
		this.month = month;
		this.day = day;
		this.UITweenManager.OpenEventSettingUI();
		// Create mode uses defaults and hides the delete button, since nothing is stored yet to
		// remove.
		if (this.eventData == null)
		{
			this.isUpdated = true;
			this.isCreateMode = true;
			this.iconID = StartIconID;
			this.UpdateStampIcon();
			this.deleteButtonParent.SetActive(false);
			this.inputField.text = string.Empty;
			this.endDateButton.Init(true);
			this.startTimeHour.CenterContent = 0;
			this.startTimeMinute.CenterContent = 0;
			this.endTimeHour.CenterContent = 0;
			this.endTimeMinute.CenterContent = 0;
			this.everyWeekButton.Init(false);
		}
		else
		{
			this.isUpdated = false;
			this.isCreateMode = false;
			this.iconID = eventData.iconID;
			this.UpdateStampIcon();
			this.deleteButtonParent.SetActive(true);
			this.inputField.text = eventData.name;
			this.endDateButton.Init(eventData.isEndDate);
			this.startTimeHour.CenterContent = eventData.startDateTimeHour;
			this.startTimeMinute.CenterContent = eventData.startDateTimeMinute;
			this.endTimeHour.CenterContent = eventData.endDateTimeHour;
			this.endTimeMinute.CenterContent = eventData.endDateTimeMinute;
			this.everyWeekButton.Init(eventData.isRepeatEveryWeek);
		}
	}

	public void Close()
	{
		this.isOpen = false;
		this.UITweenManager.CloseEventSettingUI();
		this.mainUI.IsOpen = true;
		// A stamp picker that was left open is closed along with the panel.
		if (this.stampViewer.IsOpen)
		{
			this.stampViewer.Close(true, true, null, 0f);
		}
		this.monthItem.UpdatedEvent();
		this.eventViewer.Reload();
	}

	private void Update()
	{
		if (!this.isOpen)
		{
			return;
		}
		// Escape only counts when InputSystem.RaycastTarget hits backObject; it then behaves like
		// the back button.
		if (InputSystem.GetEscapeDown() && InputSystem.RaycastTarget(this.backObject))
		{
			this.OnBack();
		}
		bool isWarning = false;
		// Times become HHMM integers for comparison. For example, 9:05 gives "09"+"05" = "0905" =
		// 905, and an end of 8:30 gives 830, so 905 > 830 raises the warning unless the end-date
		// toggle is on.
		int startTime = int.Parse(this.startTimeHour.CurrectContentNo.ToString("00") + this.startTimeMinute.CurrectContentNo.ToString("00"));
		int endTime = int.Parse(this.endTimeHour.CurrectContentNo.ToString("00") + this.endTimeMinute.CurrectContentNo.ToString("00"));
		isWarning = (startTime > endTime && !this.endDateButton.IsYes);
		this.warningObject.SetActive(isWarning);
		// The warning state is pushed onto the currently centered end hour and minute items every
		// frame.
		this.endTimeHour.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsWarning = isWarning;
		this.endTimeMinute.CurrentItem.GetComponent<StartEndTimeScrollItem>().IsWarning = isWarning;
	}

	public void CheckCancel()
	{
		this.OnClickOutOfStampViewer();
	}

	/// <summary>
	/// Compares every field with eventData; any single difference sets isUpdated.
	/// </summary>
	private void CheckUpdate()
	{
		if (this.eventData == null)
		{
			this.isUpdated = true;
			return;
		}
		this.isUpdated = false;
		if (this.inputField.text != this.eventData.name)
		{
			this.isUpdated = true;
		}
		if (this.iconID != this.eventData.iconID)
		{
			this.isUpdated = true;
		}
		if (this.endDateButton.IsYes != this.eventData.isEndDate)
		{
			this.isUpdated = true;
		}
		if (this.startTimeHour.CurrectContentNo != this.eventData.startDateTimeHour)
		{
			this.isUpdated = true;
		}
		if (this.startTimeMinute.CurrectContentNo != this.eventData.startDateTimeMinute)
		{
			this.isUpdated = true;
		}
		if (this.endTimeHour.CurrectContentNo != this.eventData.endDateTimeHour)
		{
			this.isUpdated = true;
		}
		if (this.endTimeMinute.CurrectContentNo != this.eventData.endDateTimeMinute)
		{
			this.isUpdated = true;
		}
		if (this.everyWeekButton.IsYes != this.eventData.isRepeatEveryWeek)
		{
			this.isUpdated = true;
		}
	}

	public void OnBack()
	{
		this.CheckUpdate();
		// With no changes the panel closes at once; otherwise a yes/no dialog asks first, and only
		// index 0, the first button, closes it.
		if (this.isUpdated)
		{
			if (this.isCreateMode)
			{
				SingletonMono<DialogSystem>.Instance.Show("予定の追加をやめて\n前の画面に戻ります\n本当によろしいですか？", this.YesNoButtons, delegate(int i)
				{
					if (i == 0)
					{
						this.Close();
					}
				}, DialogSystem.Layout.Title, 0);
			}
			else
			{
				SingletonMono<DialogSystem>.Instance.Show("編集内容を破棄して\n前の画面に戻ります\n本当によろしいですか？", this.YesNoButtons, delegate(int i)
				{
					if (i == 0)
					{
						this.Close();
					}
				}, DialogSystem.Layout.Title, 0);
			}
		}
		else
		{
			this.Close();
		}
	}

	public void OnSave()
	{
		// This is the same HHMM check as Update, but blocking: with the end-date toggle off, an
		// end before the start shows an OK dialog and nothing is saved or closed.
		if (!this.endDateButton.IsYes)
		{
			int startTime = int.Parse(this.startTimeHour.CurrectContentNo.ToString("00") + this.startTimeMinute.CurrectContentNo.ToString("00"));
			int endTime = int.Parse(this.endTimeHour.CurrectContentNo.ToString("00") + this.endTimeMinute.CurrectContentNo.ToString("00"));
			if (startTime > endTime)
			{
				SingletonMono<DialogSystem>.Instance.Show("終了時間が開始時間より前に\n設定されています", "OK", null, DialogSystem.Layout.Title, 0);
				return;
			}
		}
		this.CheckUpdate();
		if (this.isUpdated)
		{
			// Create mode gets a fresh EventData; in edit mode the loaded object itself is
			// overwritten before AddEvent.
			if (this.eventData == null)
			{
				this.eventData = new CalendarEventStoreData.EventData();
			}
			this.eventData.year = this.year;
			this.eventData.month = this.month;
			this.eventData.day = this.day;
			this.eventData.name = this.inputField.text;
			// An empty name is replaced with a default title.
			if (this.eventData.name == string.Empty)
			{
				this.eventData.name = "新規イベント";
			}
			this.eventData.iconID = this.iconID;
			this.eventData.isEndDate = this.endDateButton.IsYes;
			this.eventData.startDateTimeHour = this.startTimeHour.CurrectContentNo;
			this.eventData.startDateTimeMinute = this.startTimeMinute.CurrectContentNo;
			this.eventData.endDateTimeHour = this.endTimeHour.CurrectContentNo;
			this.eventData.endDateTimeMinute = this.endTimeMinute.CurrectContentNo;
			this.eventData.isRepeatEveryWeek = this.everyWeekButton.IsYes;
			Singleton<CalendarSystem>.Instance.AddEvent(this.eventData);
		}
		this.Close();
	}

	public void OnDelete()
	{
		SingletonMono<DialogSystem>.Instance.Show("この予定を削除します\n本当によろしいですか？", this.YesNoButtons, delegate(int i)
		{
			if (i != 0)
			{
				return;
			}
			// Uses eventData.ID, which exists here because Open shows the delete button only for
			// an existing event.
			Singleton<CalendarSystem>.Instance.RemoveEvent(this.eventData.ID);
			this.Close();
		}, DialogSystem.Layout.Title, 0);
	}

	public void OnClickIcon()
	{
		this.stampViewer.Open(true, true);
	}

	public void OnClickOutOfStampViewer()
	{
		this.stampViewer.Close(true, false, null, CalendarUITweenManager.OpenCloseStampViewDurationSec);
	}

	public void UpdateStampIcon()
	{
		if (this.iconID != -1)
		{
			// iconID splits back into a list and an item. For list 2 and item 3, iconID /
			// StampCountPerList gives 2 and iconID % StampCountPerList gives 3, and the list's
			// ColorTag tints the image through SkinSystem.
			this.iconImage.texture = this.stampInfo.StampListInfo[this.iconID / StampViewer.StampCountPerList].StampItemInfo[this.iconID % StampViewer.StampCountPerList].texture;
			this.iconImage.color = Singleton<SkinSystem>.Instance.GetColor(this.stampInfo.StampListInfo[this.iconID / StampViewer.StampCountPerList].ColorTag);
		}
		else
		{
			this.iconImage.texture = null;
			// Fully transparent, so nothing is drawn when there is no stamp.
			this.iconImage.color = new Color(0f, 0f, 0f, 0f);
		}
	}

	public void SelectStamp(StampListItem stampItem)
	{
		// The select sound is passed as the close callback rather than played at once.
		this.stampViewer.Close(true, true, delegate
		{
			this.selectedSE.Play();
		}, CalendarUITweenManager.OpenCloseStampViewDurationSec);
		this.iconID = stampItem.StampListIndex * StampViewer.StampCountPerList + stampItem.MyIndex;
		this.UpdateStampIcon();
	}

	public void ChangedName()
	{
		// Runs each name change through UserInputName.ReplaceYenMark and writes the result back
		// into the field.
		this.inputField.text = UserInputName.ReplaceYenMark(this.inputField.text);
	}
}
