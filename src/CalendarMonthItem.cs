/*
 * Runs a vertically scrolling month calendar built from seven reusable week rows, plus a table of
 * holidays for 2000 through 2099. Init must run first: it spawns the rows, builds the holiday
 * table and fills the rows starting from the Sunday on or before the first of the given month,
 * shifted by offsetWeekFromAhead. The pointer and drag handlers choose a move mode. Update then
 * advances that mode each frame (inertia, snapping or a timed scroll) and calls
 * CheckUpdateCalendar. That method turns each full 120-unit shift of the RectTransform into a
 * one-week step, recycles the top or bottom row, and checks the year limits through ConstrainYear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class CalendarMonthItem : MonoBehaviour
{
	public GameObject weekItemPrefab;
	public GameObject dayItemPrefab;

	public TextMeshProUGUI yearText;
	public TextMeshProUGUI monthText;

	public StampViewer stampViewer;
	public EventViewer eventViewer;

	public SoundSe scrollSE;

	private const int WeekCount = 7;
	private const int VisibleWeekCount = 5;
	public const int TopWeekIndex = 1;	//4行表示だと0でOK

	/// <summary>
	/// Rows 0 and 6 lie outside the five visible rows (TopWeekIndex to TopWeekIndex+4), so a filled
	/// row is ready when the view scrolls one week either way.
	/// </summary>
	private CalendarWeekItem[] weekItems = new CalendarWeekItem[WeekCount];
	private DateTime today = DateTimeEx.Today;
	private int thisYear;
	private int thisMonth;
	private int selectedYear;
	private int selectedMonth;
	private int selectedDay;

	private Vector2 inertiaMove = Vector2.zero;
	private const int OldDragDeltaStoreCount = 5;
	/// <summary>
	/// Holds the last five scaled drag deltas, newest at index 0; both the inertia average and the
	/// horizontal swipe test read them.
	/// </summary>
	private Vector2[] oldDragDelta = new Vector2[OldDragDeltaStoreCount];

	/// <summary>
	/// Number of weeks by which row TopWeekIndex is shifted from the Sunday on or before the first
	/// of thisYear/thisMonth; scrolling changes only this value, never thisYear or thisMonth.
	/// </summary>
	private int offsetWeekFromAhead;

	private const float AutoScrollTime = 0.4f;	//NOTE:プログラムによる自動スクロール時間
	/// <summary>
	/// Weeks still to cover in a programmatic scroll, positive toward later weeks; each week step
	/// moves it one closer to zero, and zero ends the scroll in Update.
	/// </summary>
	private int autoScrollOffsetWeek;

	private const float OneWeekOffsetY = 120f;
	private const float MonthScrollPhysicalLength = 1f;
	private const float ScrollSpeed = 1.3f;

	private const int MinYear = 2000;
	private const int MaxYear = 2100;

	public class Holiday
	{
		public DateTime Date { get; set; }	//祝日の日付
		public HolidayKind Kind { get; set; } //分類
		public string Name { get; set;}	//名前
		public enum HolidayKind
		{
			平日,
			国民の祝日,
			振替休日,
			国民の休日,
		}
	}
	/// <summary>
	/// Keyed by date, so each date holds at most one entry and Add throws on a repeat.
	/// </summary>
	private SortedDictionary<DateTime,Holiday> flexibleHolidayList = new SortedDictionary<DateTime,Holiday>();
	public SortedDictionary<DateTime,Holiday> FlexibleHolidayList { get { return flexibleHolidayList; } }

	private eMoveType moveType;
	private enum eMoveType
	{
		NoMove,
		Week,
		InertiaWeek,
		Month,
		AutoScrollMonth,
		Adjust,
	}

	private Action autoScrollEndAction;

	public DateTime Today { get { return today; } }
	/// <summary>
	/// Valid only after SelectDayItem has set the fields; with their initial zeros the DateTime
	/// constructor throws.
	/// </summary>
	public DateTime SelectedDay { get { return new DateTime(selectedYear,selectedMonth,selectedDay); } }


	public bool SuppressSlideSE { get; set; }


	/// <summary>
	/// Keeps Update from touching rows before Init has created them.
	/// </summary>
	private bool isInitialized = false;

	public void Init(int year, int month)
	{
		thisYear = year;
		thisMonth = month;

		eventViewer.Init();
		today = DateTimeEx.Today;

		//NOTE:週表示基点のインスタンス化
		for(int i=0; i<WeekCount; i++)
		{
			GameObject weekObj = GameObject.Instantiate(weekItemPrefab, transform);
			weekItems[i] = weekObj.GetComponent<CalendarWeekItem>();
		}

		CreateHolidayList();
		DateTime firstDay = new DateTime(thisYear,thisMonth,1);
		// Subtracting the DayOfWeek value (Sunday is 0) lands on the Sunday on or before the
		// first; a first falling on Wednesday (3) steps back three days.
		DateTime saturday = firstDay.AddDays(-(int)firstDay.DayOfWeek);
		DateTime saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
		for(int i=0; i<WeekCount; i++)
		{
			// Row i starts i-1 weeks after saturdayFit, so row 1 starts at saturdayFit and row 0
			// starts a week earlier.
			DateTime create = saturdayFit.AddDays(7*(i-1));
			weekItems[i].Init(this,stampViewer,create.Year,create.Month,create.Day,i);
		}
		// Day 6 of row TopWeekIndex's week supplies the shown year and month, so the label follows
		// that row rather than thisMonth.
		yearText.text = saturdayFit.AddDays(6).Year.ToString();
		monthText.text = saturdayFit.AddDays(6).Month.ToString() + "月";

		//NOTE:選択DayItemの初期化
		SelectDayItem(today.Year,today.Month,today.Day,true);

		isInitialized = true;
	}

	//祝日リスト作成
	private void CreateHolidayList()
	{
		// Years 2000 through 2099, six holidays each, all of Kind 国民の祝日.
		for(int i=0; i<100; i++)
		{
			Holiday holiday;
			holiday = new Holiday();
			holiday.Date = GetNthMonday(2,MinYear+i,1);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "成人の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
			holiday = new Holiday();
			holiday.Date = GetNthMonday(3, MinYear+i, 7);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "海の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
			holiday = new Holiday();
			holiday.Date = GetNthMonday(3, MinYear+i, 9);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "敬老の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
			holiday = new Holiday();
			holiday.Date = GetNthMonday(2, MinYear+i, 10);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "体育の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
			holiday = new Holiday();
			holiday.Date = CalcVernalEquinoxDay(MinYear+i);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "春分の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
			holiday = new Holiday();
			holiday.Date = CalcAutumnalEquinoxDay(MinYear+i);
			holiday.Kind = Holiday.HolidayKind.国民の祝日;
			holiday.Name = "秋分の日";
			flexibleHolidayList
				.Add(holiday.Date, holiday);
		}
		//NOTE:リストを直接いじる訳に行かないので、一時的にList化しておいて、そこに追加してからマージする
			var substitute = GetSubstituteHolidays(flexibleHolidayList);
			foreach(var sub in substitute)
			{
				flexibleHolidayList.Add(sub.Date, sub);
			}
			// Because this runs after the substitute days are merged, GetSandwichedHolidays sees
			// them and skips any date they already hold.
			var sandwiched = GetSandwichedHolidays(flexibleHolidayList);
			foreach(var sub in sandwiched)
			{
				flexibleHolidayList.Add(sub.Date, sub);
			}
	}

	private DateTime GetNthMonday(int nth, int year, int month)
	{
		int daysInMonth = DateTime.DaysInMonth(year, month);
		// Lists every day of the month, keeps the Mondays and takes the nth; in January 2000 the
		// Mondays are 3, 10, 17, 24 and 31, so nth 2 gives the 10th. ElementAt throws if the month
		// has fewer than nth Mondays.
		var result =
			from d in Enumerable.Range(1, daysInMonth)
			select new DateTime(year, month, d) into dt
				where dt.DayOfWeek == DayOfWeek.Monday
					select dt;
		return result.ElementAt(nth - 1);
	}

	//春分の日取得
	private DateTime CalcVernalEquinoxDay(int year)
	{
		double baseValue = 20.69115;
		double cal = (year - MinYear) * 0.242194;
		int leaps = (int)((year - MinYear) / 4.0);
		// The sum is truncated to a day of March: 2000 gives (int)20.69115 = 20, and 2004 gives
		// 20.69115 + 0.968776 - 1 = 20.66, also 20.
		int day = (int)(baseValue + cal - leaps);
		return new DateTime(year, 3, day);
	}
	//秋分の日取得
	private DateTime CalcAutumnalEquinoxDay(int year)
	{
		double baseValue = 23.09;
		double cal = (year - MinYear) * 0.242194;
		int leaps = (int)((year - MinYear) / 4.0);
		// Same truncation as the March case, applied to September; 2000 gives (int)23.09 = 23.
		int day = (int)(baseValue + cal - leaps);
		return new DateTime(year, 9, day);
	}


	//NOTE:振替休日
	private IEnumerable<Holiday> GetSubstituteHolidays(SortedDictionary<DateTime,Holiday> holidays){
		//リストを動かさない為別リストへ追加する
		var substituteHolidays = new List<Holiday>();
		// Walks the holidays in date order, so a Sunday holiday followed by a Monday holiday gets
		// its substitute on Tuesday.
		foreach (var item in holidays.Values)
		{
			//祭日の曜日が日曜日だったら動かす
			if (item.Date.DayOfWeek == DayOfWeek.Sunday)
			{
				//最初の祭日日を一日進む
				var nextDay = item.Date.AddDays(+1.0);
				//こいつが定義リストに存在しなくなるまで進ませる
				while(holidays.ContainsKey(nextDay))
				{
					nextDay = nextDay.AddDays(+1.0);
				}
				//あとはHolidayに入れて保存
				var sub = new Holiday();
				sub.Date = nextDay;
				sub.Kind = Holiday.HolidayKind.振替休日;
				sub.Name = "振替休日";
				substituteHolidays.Add(sub);
			}
		}
		return substituteHolidays;
	}

	//NOTE:国民の休日を実装
	private IEnumerable<Holiday> GetSandwichedHolidays(SortedDictionary<DateTime, Holiday> holidays)
	{
		var sandwichedHolidays = new List<Holiday>();
		//holiday→dateの順に取り出している
		foreach (var holiday in holidays.Values)
		{
			// Only two 国民の祝日 entries exactly two days apart qualify, and the day between them is
			// skipped if it is a Sunday or already in the table; new entries are not added to the
			// table during this loop, so they never form further pairs.
			if (holiday.Kind != Holiday.HolidayKind.国民の祝日) continue;
			var firstDay = holiday.Date;
			var lastDay = firstDay.AddDays(+2.0);
			if (!holidays.ContainsKey(lastDay)) continue;
			var lastHoliday = holidays[lastDay];
			if (lastHoliday.Kind != Holiday.HolidayKind.国民の祝日) continue;

			DateTime _sandwiched = firstDay.AddDays(+1.0);
			if (_sandwiched.DayOfWeek == DayOfWeek.Sunday) continue;
			if (holidays.ContainsKey(_sandwiched)) continue;

			var sandwiched = new Holiday();
			sandwiched.Date = _sandwiched;
			sandwiched.Kind = Holiday.HolidayKind.国民の休日;
			sandwiched.Name = "国民の休日";
			sandwichedHolidays.Add(sandwiched);
		}
		return sandwichedHolidays;
	}

	public void Update()
	{
		//NOTE:慣性移動後の位置を均一にする
		RectTransform rt = GetComponent<RectTransform>();
		// Inertia applies the velocity each frame and shrinks it by 10% per frame until its
		// squared vertical part falls under 5 (about 2.24 units per frame); snapping then takes
		// over.
		if(moveType == eMoveType.InertiaWeek)
		{
			if(inertiaMove.y*inertiaMove.y < 5f)	//NOTE:閾値で慣性終了
			{
				moveType = eMoveType.Adjust;
			}
			else
			{
				ScrollWeek(new Vector2(0f,inertiaMove.y));
				inertiaMove *= 0.9f;
			}
		}
		else if(moveType == eMoveType.Adjust)
		{
			AdjustPositionY();
			// Snapping ends only when both axes are within 0.1 of zero; a snap to ±120 becomes 0
			// through the week step in CheckUpdateCalendar.
			if(Math.Abs(rt.anchoredPosition.y) < 0.1f && Math.Abs(rt.anchoredPosition.x) < 0.1f)
			{
				moveType = eMoveType.NoMove;
			}
		}
		else if(moveType == eMoveType.AutoScrollMonth)
		{
			if(autoScrollOffsetWeek == 0)	//NOTE:終了
			{
				moveType = eMoveType.Adjust;
				if(autoScrollEndAction != null)
				{
					autoScrollEndAction();
					autoScrollEndAction = null;
				}
			}
			else
			{
				// Speed is recomputed each frame from the weeks left, so it drops as weeks are
				// crossed: 5 weeks left give 120*5/0.4 = 1500 units per second, 1 week gives 300.
				// A positive count raises y, which makes CheckUpdateCalendar step forward.
				float scrollPerSec = OneWeekOffsetY*autoScrollOffsetWeek/AutoScrollTime;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,rt.anchoredPosition.y+scrollPerSec*Time.deltaTime);
			}
		}

		if(isInitialized)
		{
			//NOTE:逃げとしてUpdate内で作成処理を実施
			//NOTE:上下スクロール中でも月表示の年月がいることと、日付けが正常なものになる
			//何故か上付近で動かすと開始前にエラーが起きたため作成終了後に行わせる
			CheckUpdateCalendar();
		}
	}

	//NOTE:上下移動で位置調整し、次週か前週のアイテムを用意する
	private void CheckUpdateCalendar()
	{
		RectTransform rt = GetComponent<RectTransform>();
		bool playSE = false;	//NOTE:一つの生成につきSEは一回のみ

		//NOTE:上を超えたら
		while(rt.anchoredPosition.y <= -OneWeekOffsetY)
		{
			// Each pass uses up one full row height and moves one week earlier, so a large move in
			// one frame crosses several weeks in this loop.
			rt.anchoredPosition = rt.anchoredPosition + new Vector2(0f, OneWeekOffsetY);
			//scrollSE
			if(!SuppressSlideSE && !playSE)
			{
				scrollSE.Play();
				playSE = true;
			}
			LoadLastWeek();
			if(ConstrainYear())
			{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,0f);
				StopMove();
				break;
			}

			Debug.Log("前週へ");
			//一つずらしと新規生成
			for(int i=5; i>=0; i--)
			{
				// Copying runs from index 5 down to 0 so no row is overwritten before it has been
				// copied; row 0 is then rebuilt one week before the new saturdayFit.
				weekItems[i+1].Copy(weekItems[i]);
			}
			DateTime firstDay = new DateTime(thisYear,thisMonth,1);
			DateTime saturday = firstDay.AddDays(-(int)firstDay.DayOfWeek);
			DateTime saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
			DateTime create = saturdayFit.AddDays(-7);
			Debug.Log(create);
			weekItems[0].Init(this,stampViewer,create.Year,create.Month,create.Day,0);
			yearText.text = saturdayFit.AddDays(6).Year.ToString();
			monthText.text = saturdayFit.AddDays(6).Month.ToString() + "月";
		}

		//NOTE:下を超えたら
		while(rt.anchoredPosition.y >= OneWeekOffsetY)
		{
			rt.anchoredPosition = rt.anchoredPosition - new Vector2(0f, OneWeekOffsetY);
			//scrollSE
			if(!SuppressSlideSE && !playSE)
			{
				scrollSE.Play();
				playSE = true;
			}
			LoadNextWeek();
			// When a year limit is hit, ConstrainYear has already pulled the offset back into
			// range, so the row shift below is skipped and the motion stops at y 0.
			if(ConstrainYear())
			{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,0f);
				StopMove();
				break;
			}

			Debug.Log("来週へ");
			//一つずらしと新規生成
			for(int i=0; i<6; i++)
			{
				// The forward copy keeps each source intact; row 6 then gets the week 35 days
				// after saturdayFit, which matches 7*(6-1).
				weekItems[i].Copy(weekItems[i+1]);
			}
			DateTime firstDay = new DateTime(thisYear,thisMonth,1);
			DateTime saturday = firstDay.AddDays(-(int)firstDay.DayOfWeek);
			DateTime saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
			DateTime create = saturdayFit.AddDays(35);
			Debug.Log(create);
			weekItems[6].Init(this,stampViewer,create.Year,create.Month,create.Day,6);
			yearText.text = saturdayFit.AddDays(6).Year.ToString();
			monthText.text = saturdayFit.AddDays(6).Month.ToString() + "月";
		}
	}
	//NOTE:年制約
	private bool ConstrainYear()
	{
		//NOTE:処理を通ったかを返答
		bool ret = false;
		//NOTE:年月日を指定する代わりにスクロール基点となるアイテムの位置から判定するように変更
		DateTime firstDay = new DateTime(thisYear,thisMonth,1);
		DateTime saturday = firstDay.AddDays(-(int)firstDay.DayOfWeek);
		DateTime saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);

		// Row TopWeekIndex+1 must start in 2000 or later and row TopWeekIndex+4, the last visible
		// one, before 2100; each week out of range is undone one step at a time.
		DateTime judge = saturdayFit.AddDays(1*7);
		while(judge.Year < MinYear)
		{
			//下に行く
			LoadNextWeek();
			// saturday does not change here, so only the updated offset moves saturdayFit.
			saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
			judge = saturdayFit.AddDays(1*7);
			ret = true;
		}

		judge = saturdayFit.AddDays(4*7);
		while(judge.Year >= MaxYear)
		{
			//上に行く
			LoadLastWeek();
			saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
			judge = saturdayFit.AddDays(4*7);
			ret = true;
		}

		// A clamp discards inertia and switches to snapping; callers also reset y to 0 when this
		// returns true.
		if(ret)	//NOTE:吸着
		{
			moveType = eMoveType.Adjust;
			inertiaMove = Vector2.zero;
		}
		return ret;
	}

	public void UpdatedEvent()
	{
		for(int i=0; i<WeekCount; i++)
		{
			weekItems[i].UpdatedEvent();
		}
	}

	//NOTE:範囲オーバーの調整
	private void AdjustPositionY()
	{
		RectTransform rt = GetComponent<RectTransform>();
		// Picks the nearest rest point among -120, 0 and 120 using half-row thresholds, then
		// halves the remaining distance each call: y 80 goes to 100, 110, 115 and so on, snapping
		// once the squared distance is under 0.1.
		if(rt.anchoredPosition.y < -OneWeekOffsetY*0.5f)
		{
			float distance = -1f*OneWeekOffsetY - rt.anchoredPosition.y;
			if(distance*distance < 0.1f)
			{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,-1f*OneWeekOffsetY);
			}
			else
			{
				rt.anchoredPosition = rt.anchoredPosition + new Vector2(0f, distance*0.5f);
			}
		}
		else if(rt.anchoredPosition.y > OneWeekOffsetY*0.5f)
		{
			float distance = OneWeekOffsetY - rt.anchoredPosition.y;
			if(distance*distance < 0.1f)
			{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,OneWeekOffsetY);
			}
			else
			{
				rt.anchoredPosition = rt.anchoredPosition + new Vector2(0f, distance*0.5f);
			}
		}
		else
		{
			float distance = -rt.anchoredPosition.y;
			if(distance*distance < 0.1f)
			{
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,0f);
			}
			else
			{
				rt.anchoredPosition = rt.anchoredPosition + new Vector2(0f, distance*0.5f);
			}
		}
	}

	//NOTE:週をスクロール
	private void ScrollWeek(Vector2 move)
	{
		RectTransform rt = GetComponent<RectTransform>();
		// If ConstrainYear clamps, y is zeroed so the view rests exactly on a row.
		rt.anchoredPosition = rt.anchoredPosition + move;
		if(ConstrainYear())
		{
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,0f);
		}
	}

	//週の移動
	private void LoadLastWeek()
	{
		//上グリッドを超えたので一つ前に戻る
		offsetWeekFromAhead--;
		// During an auto scroll, each backward week step adds one to the count, so a scroll of -3
		// weeks reaches zero after three steps.
		if(autoScrollOffsetWeek != 0)
		{
			autoScrollOffsetWeek++;	//NOTE:終了地点をずらす
		}
	}

	private void LoadNextWeek()
	{
		//下グリッドを超えたので一つ後ろに戻る
		offsetWeekFromAhead++;
		// A forward week step removes one from a positive remaining count.
		if(autoScrollOffsetWeek != 0)
		{
			autoScrollOffsetWeek--;	//NOTE:終了地点をずらす
		}
	}

	private void LoadLastMonth()
	{
		//月の移動は直接的に何番のアイテムを移動させるかを指定できるため、GridCountより大きい
		DateTime nowDt = weekItems[TopWeekIndex].GetDateTimeAtSaturday();
		DateTime lastMonthDt = nowDt.AddMonths(-1);
		DateTime lastMonthFirstDay = new DateTime(lastMonthDt.Year,lastMonthDt.Month,1);
		// AddDays(6 - DayOfWeek) moves to the Saturday of the same Sunday-based week; a first
		// falling on Wednesday (3) moves forward 3 days.
		lastMonthFirstDay = lastMonthFirstDay.AddDays(6-(int)lastMonthFirstDay.DayOfWeek);
		while(lastMonthFirstDay.Year < MinYear)
		{
			lastMonthFirstDay = lastMonthFirstDay.AddDays(7);
		}
		while(lastMonthFirstDay.Year >= MaxYear)
		{
			lastMonthFirstDay = lastMonthFirstDay.AddDays(-7);
		}
		// The cast applies to TotalDays before the division, so whole days are divided as integers
		// and truncated toward zero; -35 days give -5 weeks.
		TimeSpan timeSpan = lastMonthFirstDay - nowDt;

		//NOTE:負の値を渡すため週の送りはマイナスであるべき
		autoScrollOffsetWeek = (int)timeSpan.TotalDays/7;
	}

	private void LoadNextMonth()
	{
		DateTime nowDt = weekItems[TopWeekIndex].GetDateTimeAtSaturday();
		DateTime nextMonthDt = nowDt.AddMonths(1);
		DateTime nextMonthFirstDay = new DateTime(nextMonthDt.Year,nextMonthDt.Month,1);
		nextMonthFirstDay = nextMonthFirstDay.AddDays(6-(int)nextMonthFirstDay.DayOfWeek);
		while(nextMonthFirstDay.Year < MinYear)
		{
			nextMonthFirstDay = nextMonthFirstDay.AddDays(7);
		}
		while(nextMonthFirstDay.Year >= MaxYear)
		{
			nextMonthFirstDay = nextMonthFirstDay.AddDays(-7);
		}
		TimeSpan timeSpan = nextMonthFirstDay - nowDt;

		// A later target gives a positive count, so the auto scroll runs forward.
		autoScrollOffsetWeek = (int)timeSpan.TotalDays/7;
	}

	public void Jump(DateTime dateTime, bool immediate=false)
	{
		// An immediate jump resets thisYear/thisMonth and the offset and rebuilds all seven rows;
		// the animated path only sets a week count measured from row 3.
		if(immediate)
		{
			thisYear = dateTime.Year;
			thisMonth = dateTime.Month;
			offsetWeekFromAhead = 0;
			DateTime firstDay = new DateTime(dateTime.Year,dateTime.Month,1);
			DateTime saturday = firstDay.AddDays(-(int)firstDay.DayOfWeek);
			DateTime saturdayFit = saturday.AddDays(7*offsetWeekFromAhead);
			for(int i=0; i<WeekCount; i++)
			{
				DateTime create = saturdayFit.AddDays(7*(i-1));
				weekItems[i].Init(this,stampViewer,create.Year,create.Month,create.Day,i);
			}
			yearText.text = saturdayFit.AddDays(6).Year.ToString();
			monthText.text = saturdayFit.AddDays(6).Month.ToString() + "月";
		}
		else
		{
			DateTime nowDt = weekItems[3].GetDateTimeAtSaturday();
			dateTime = dateTime.AddDays(6-(int)dateTime.DayOfWeek);
			TimeSpan timeSpan = dateTime - nowDt;
			autoScrollOffsetWeek = (int)timeSpan.TotalDays/7;
			moveType = eMoveType.AutoScrollMonth;
		}
	}

	//NOTE:指定した日付までスクロールし、終了時に指定した日付と同じアイテムが一番上の週を担当するまで移動する
	public void JumpMonthDay(DateTime dateTime, Action autoScrollEndAction=null)
	{
		// The target is the Saturday of the week that holds the month's first day, counted in
		// weeks from the top row.
		DateTime nowDt = weekItems[TopWeekIndex].GetDateTimeAtSaturday();
		DateTime viewDt = new DateTime(dateTime.Year,dateTime.Month,1);
		viewDt = viewDt.AddDays(6-(int)viewDt.DayOfWeek);
		TimeSpan timeSpan = viewDt - nowDt;
		autoScrollOffsetWeek = (int)timeSpan.TotalDays/7;

		//終了時の最注目行が同じになるよう接続調整
		dateTime = dateTime.AddDays(6-(int)dateTime.DayOfWeek);
		TimeSpan endTimeSpan = viewDt - dateTime;
		// If the requested date's week is more than four weeks after that first week, it would
		// fall below the fifth visible row, so one extra week is scrolled; a gap of 35 days gives
		// -5 < -4.
		if(endTimeSpan.TotalDays/7 < -4)
		{
			autoScrollOffsetWeek++;
		}

		moveType = eMoveType.AutoScrollMonth;
		// The callback runs once, when the count reaches zero in Update, and is then cleared.
		this.autoScrollEndAction = autoScrollEndAction;
	}

	private void StoreDragDelta(Vector2 dragDelta)
	{
		// Older samples shift toward the end and the oldest is dropped, so index 0 stays the
		// newest.
		for(int i=OldDragDeltaStoreCount-2; i>=0; i--)
		{
			oldDragDelta[i+1] = oldDragDelta[i];
		}
		oldDragDelta[0] = dragDelta;
	}

	private void ClearStoredDragDelta()
	{
		for(int i=0; i<OldDragDeltaStoreCount; i++)
		{
			oldDragDelta[i] = Vector2.zero;
		}
	}

	//ドラッグ中に保持した力から慣性を算出する
	private void CalculateInertia()
	{
		inertiaMove = Vector2.zero;
		foreach(var v in oldDragDelta)
		{
			inertiaMove += v;
		}
		// Divides by all five slots, including zeros, so a short drag gives weak inertia: two
		// samples of 10 give 20/5 = 4.
		inertiaMove /= oldDragDelta.Length;
	}

	private void StopMove()
	{
		inertiaMove = Vector2.zero;
		moveType = eMoveType.NoMove;
	}

	public CalendarDayItem GetDayItem(int weekIndex, int dayIndex)
	{
		// An index of 7 or more returns null.
		if(weekIndex >= WeekCount) return null;
		return weekItems[weekIndex].GetDayItem(dayIndex);
	}

	//日付アイテムを指定して選択状態に移行する
	public void SelectDayItem(int year, int month, int day, bool updateEventView)
	{
		selectedYear = year;
		selectedMonth = month;
		selectedDay = day;
		if(updateEventView)
		{
			eventViewer.Load(year,month,day,true);
		}

		// Only the five visible rows refresh their selection state.
		for(int i=0; i<VisibleWeekCount; i++)
		{
			CalendarWeekItem weekItem = weekItems[TopWeekIndex+i];
			for(int j=0; j<7; j++)
			{
				weekItem.GetDayItem(j).UpdateSelect(selectedYear, selectedMonth, selectedDay);
			}
		}
	}
	//選択処理
	public void OnPointerDown()
	{
		// Touching stops inertia and any auto scroll by setting the mode to NoMove.
		StopMove();
	}
	public void OnPointerUp()
	{
		// Release starts snapping only when nothing is moving, so inertia or an auto scroll
		// already running keeps going.
		if(moveType == eMoveType.NoMove)
		{
			moveType = eMoveType.Adjust;
		}
	}
	public void OnDrag(BaseEventData _data)
	{
		PointerEventData pointerEventData = _data as PointerEventData;
		//NOTE:慣性含むスクロール
		if(moveType == eMoveType.Week)
		{
			ScrollWeek(new Vector2(0f, pointerEventData.delta.y*ScrollSpeed));
			StoreDragDelta(pointerEventData.delta*ScrollSpeed);
		}
		else if(moveType == eMoveType.Month)
		{
			StoreDragDelta(pointerEventData.delta*ScrollSpeed);
			float totalX = 0f;
			for(int i=0; i<OldDragDeltaStoreCount; i++)
			{
				totalX += oldDragDelta[i].x;
			}
			RectTransform rt = GetComponent<RectTransform>();
			// Triggers once the last five horizontal samples sum past Screen.dpi pixels, about one
			// inch; a positive sum goes to the previous month, a negative sum to the next. After
			// the switch to AutoScrollMonth, later drag events of this gesture match neither
			// branch.
			if(totalX > Screen.dpi*MonthScrollPhysicalLength)
			{
				//左にがっつりスワイプされたら先月
				//スクロール途中で指を離しても最後に動いた方向に移動
				LoadLastMonth();
				moveType = eMoveType.AutoScrollMonth;
			}
			else if(totalX < -Screen.dpi*MonthScrollPhysicalLength)
			{
				//右にがっつりスワイプされたら次月
				LoadNextMonth();
				moveType = eMoveType.AutoScrollMonth;
			}
		}
	}
	public void OnDragStart(BaseEventData _data)
	{
		// The first delta alone decides the axis for the whole drag; equal magnitudes choose Week.
		PointerEventData pointerEventData = _data as PointerEventData;
		//NOTE:x,yを比べて大きい方向に移動
		if(pointerEventData.delta.x*pointerEventData.delta.x
			 > pointerEventData.delta.y*pointerEventData.delta.y)
		{
			moveType = eMoveType.Month;
		}
		else
		{
			moveType = eMoveType.Week;
		}
	}
	//NOTE:Weekで終了したら慣性を与える
	public void OnDragEnd(BaseEventData _data)
	{
		PointerEventData pointerEventData = _data as PointerEventData;
		// A vertical drag turns the stored samples into inertia before the buffer is cleared for
		// the next gesture.
		if(moveType == eMoveType.Week)
		{
			moveType = eMoveType.InertiaWeek;
			CalculateInertia();
		}
		else if(moveType == eMoveType.Month)
		{
			moveType = eMoveType.Adjust;
		}
		ClearStoredDragDelta();
	}
}
