/*
 * Sorts the stored memos of one tab into buckets by end date: due today, due tomorrow, overdue,
 * and future, where future also takes memos without an end date. Each query asks MemoIOSystem for
 * every memo file name and reads each file again, so every call costs a full pass over the disk.
 * Files that fail to read come back as null and are skipped.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// メモシステム
/// </summary>
public class MemoSystem : Singleton<MemoSystem>
{
    // メモタブの数
    public const int MemoTabCount = 3;

    /// <summary>
    /// 今日のメモを取得する。
    /// </summary>
    /// <returns>メモ。</returns>
    /// <param name="tabIndex">タブインデックス。</param>
    public List<MemoData> GetTodayMemo(int tabIndex)
    {
        List<MemoData> todayMemo = new List<MemoData>();

        DateTime today = DateTimeEx.Today;

        string[] fileNames = Singleton<MemoIOSystem>.Instance.GetAllMemoFileName();
        foreach (string fileName in fileNames)
        {
            MemoData data = Singleton<MemoIOSystem>.Instance.ReadMemo(fileName);
            if (data != null)
            {
                if (data.tabIndex == tabIndex)
                {
                    // Compares year, month and day separately, so the time of day in today does
                    // not matter, and memos without an enabled end date never appear here.
                    if (data.isEnableEndDate &&
                        data.endYear == today.Year &&
                        data.endMonth == today.Month &&
                        data.endDay == today.Day)
                    {
                        todayMemo.Add(data);
                    }
                }
            }
        }

        return todayMemo;
    }

    /// <summary>
    /// 明日のメモを取得する。
    /// </summary>
    /// <returns>メモ。</returns>
    /// <param name="tabIndex">タブインデックス。</param>
    public List<MemoData> GetTomorrowMemo(int tabIndex)
    {
        List<MemoData> tomorrowMemo = new List<MemoData>();

        // AddDays(1) carries across month and year ends, so on the last day of a month tomorrow's
        // fields name the first day of the next month.
        DateTime tomorrow = DateTimeEx.Today.AddDays(1);

        string[] fileNames = Singleton<MemoIOSystem>.Instance.GetAllMemoFileName();
        foreach (string fileName in fileNames)
        {
            MemoData data = Singleton<MemoIOSystem>.Instance.ReadMemo(fileName);
            if (data != null)
            {
                if (data.tabIndex == tabIndex)
                {
                    if (data.isEnableEndDate &&
                        data.endYear == tomorrow.Year &&
                        data.endMonth == tomorrow.Month &&
                        data.endDay == tomorrow.Day)
                    {
                        tomorrowMemo.Add(data);
                    }
                }
            }
        }

        return tomorrowMemo;
    }

    /// <summary>
    /// 期限を過ぎているメモを取得する。
    /// </summary>
    /// <returns>メモ。</returns>
    /// <param name="tabIndex">タブインデックス。</param>
    public List<MemoData> GetOverDeadlineMemo(int tabIndex)
    {
        List<MemoData> overDeadlineMemo = new List<MemoData>();

        DateTime today = DateTimeEx.Today;

        string[] fileNames = Singleton<MemoIOSystem>.Instance.GetAllMemoFileName();
        foreach (string fileName in fileNames)
        {
            MemoData data = Singleton<MemoIOSystem>.Instance.ReadMemo(fileName);
            if (data != null)
            {
                DateTime endDate = new DateTime(data.endYear, data.endMonth, data.endDay);
                // endDate is midnight of the end day, so when today has no time part the
                // difference is whole days: -1 or less means the end day was yesterday or earlier,
                // while today (0) and tomorrow (1) are left to the other queries.
                TimeSpan timeSpan = endDate - today;

                if (data.tabIndex == tabIndex)
                {
                    // 期限を過ぎている場合
                    if (data.isEnableEndDate &&
                        timeSpan.TotalDays <= -1)
                    {
                        overDeadlineMemo.Add(data);
                    }
                }
            }
        }

        return overDeadlineMemo;
    }

    /// <summary>
    /// 未来のメモを取得する。
    /// </summary>
    /// <returns>メモ。</returns>
    /// <param name="tabIndex">タブインデックス。</param>
    public List<MemoData> GetFutureMemo(int tabIndex)
    {
        List<MemoData> futureMemo = new List<MemoData>();

        DateTime today = DateTimeEx.Today;

        string[] fileNames = Singleton<MemoIOSystem>.Instance.GetAllMemoFileName();
        foreach (string fileName in fileNames)
        {
            MemoData data = Singleton<MemoIOSystem>.Instance.ReadMemo(fileName);
            if (data != null)
            {
                DateTime endDate = new DateTime(data.endYear, data.endMonth, data.endDay);
                TimeSpan timeSpan = endDate - today;

                if (data.tabIndex == tabIndex)
                {
                    // 期限がない場合
                    if (data.isEnableEndDate == false)
                    {
                        // Memos with end dates turned off land only in this list, whatever their
                        // stored end fields hold.
                        futureMemo.Add(data);
                    }
                    // 期限内
                    else
                    {
                        // A result of 2 or more means the day after tomorrow or later, so with a
                        // time-free today the today, tomorrow, overdue and future lists do not
                        // overlap for dated memos.
                        if (data.isEnableEndDate &&
                            timeSpan.TotalDays >= 2)
                        {
                            futureMemo.Add(data);
                        }
                    }
                }
            }
        }
        return futureMemo;
    }
}
