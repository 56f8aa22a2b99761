/*
 * Picks which character talk to play for each trigger: the main story, time of day, month, dated
 * events, taps, clothes changes, memo reminders and calendar reminders. Each public Check method
 * fills the same three outputs: a talk identifier, a number within that identifier, and optional
 * arguments, with the number set to -1 when its condition does not hold. The decisions read the
 * save data, the current clock from DateTimeEx and the memo and calendar singletons. Where several
 * candidates qualify, Unity's Random or a shuffle of the candidate order picks one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkChecker : MonoBehaviour {

   [SerializeField]
   private TalkManager talkManager;

   /// <summary>
   /// Maps each hour 0 to 23 to a time-of-day band, indexed directly by hour. Late night covers
   /// both 22 to 23 and 0, so the bands are not contiguous in the array.
   /// </summary>
   private readonly CharaInfo.Talk.Time[] TimeSplit = new CharaInfo.Talk.Time[24] {
       CharaInfo.Talk.Time.Latenight, CharaInfo.Talk.Time.Midnight, CharaInfo.Talk.Time.Midnight, CharaInfo.Talk.Time.Midnight, // 0 ~ 3
       CharaInfo.Talk.Time.Daybreak,  CharaInfo.Talk.Time.Daybreak, CharaInfo.Talk.Time.Morning,  CharaInfo.Talk.Time.Morning, // 4 ~ 7
       CharaInfo.Talk.Time.Morning,   CharaInfo.Talk.Time.Forenoon, CharaInfo.Talk.Time.Forenoon, CharaInfo.Talk.Time.Forenoon, // 8 ~ 11
       CharaInfo.Talk.Time.Noon,      CharaInfo.Talk.Time.Noon,      CharaInfo.Talk.Time.Afternoon, CharaInfo.Talk.Time.Afternoon, // 12 ~ 15
       CharaInfo.Talk.Time.Afternoon, CharaInfo.Talk.Time.Evening, CharaInfo.Talk.Time.Evening, CharaInfo.Talk.Time.Night, //  16 ~ 19
       CharaInfo.Talk.Time.Night,     CharaInfo.Talk.Time.Night,     CharaInfo.Talk.Time.Latenight, CharaInfo.Talk.Time.Latenight, // 20 ~ 23
   };

   /// <summary>
   /// Order must match the integer job stored in the save data, since CheckTime compares against
   /// these values cast to int; any unknown value falls to Other.
   /// </summary>
   private enum Job {
      OfficeWorker,
      Housewife,
      Student,
      Other,
   }

   public void CheckMain(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      ident = CharaInfo.Talk.Identifier.Main;

      // Number 0 plays the main talk; -1 means no main talk applies now.
      if (talkManager.IsPlayMainStoryNow) {
         no = 0;
      } else {
         no = -1;
      }
   }

   public void CheckTime(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      CharaInfo.Talk.Identifier job;

      int jobNum = SingletonMono<SaveSystem>.Instance.SaveData.UserData.Job;

      switch (jobNum) {
         case (int)Job.OfficeWorker:
            job = CharaInfo.Talk.Identifier.JobOffice;
            break;
         case (int)Job.Housewife:
            job = CharaInfo.Talk.Identifier.JobHouse;
            break;
         case (int)Job.Student:
            job = CharaInfo.Talk.Identifier.JobStudent;
            break;
         default:
            job = CharaInfo.Talk.Identifier.JobOther;
            break;
      }

      // The hour is clamped so the 24-entry table can never be indexed out of range. The band's
      // enum value becomes the talk number for both the job and the default time voices.
      int timeNo = (int)TimeSplit[Mathf.Clamp(DateTimeEx.Now.Hour, 0, 23)];
      // The job talk count is capped at 5 and becomes the odds of choosing a job voice out of 10.
      // For example, 3 job talks give rnd values 0 to 2 out of 0 to 9, so 30% job voice and 70%
      // default time voice. A count of 0 always gives the default voice.
      int jobRatio = Mathf.Clamp(talkManager.GetTalkCount(job, timeNo), 0, 5);

      // 職業時間帯ボイスが１つもない場合はデフォの時間帯ボイスを消化する
      int rnd = Random.Range(0, 10);

      // 平日と土日に流すボイスが違う
      if (jobNum == (int)Job.OfficeWorker || jobNum == (int)Job.Student) {
         // On Saturday and Sunday, office workers and students get the odds forced to 0, so only
         // the default time voice is chosen.
         var week = DateTimeEx.Now.DayOfWeek;
         if (week == System.DayOfWeek.Sunday || week == System.DayOfWeek.Saturday) {
            jobRatio = 0;
         }
      }

      if (rnd < jobRatio) {
         // 職業って
         ident = job;
         no = timeNo;
      } else {
         ident = CharaInfo.Talk.Identifier.Time;
         no = timeNo;
      }
   }

   public void CheckMonth(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      var now = DateTimeEx.Now;
      var lastDay = System.DateTime.DaysInMonth(now.Year, now.Month);
      // Integer halving splits the month. With 31 days, half is 15, so day 15 is early and day 16
      // is late. With 28 days, day 14 is early.
      var half = lastDay / 2;

      if (now.Day <= half) {
         ident = CharaInfo.Talk.Identifier.EarlyMonth;
      } else {
         ident = CharaInfo.Talk.Identifier.LateMonth;
      }

      // The talk number is the zero-based month, 0 for January through 11 for December.
      no = DateTimeEx.Now.Month - 1;
   }

   public void CheckEventLaunch(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      var user = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
      ident = CharaInfo.Talk.Identifier.Event;
      no = -1;

      var now = DateTimeEx.Now;
      // Dates are encoded as month times 100 plus day, so March 14 becomes 314. This matches event
      // enum values, which are compared as integers against the same form.
      int today = now.Month * 100 + now.Day;

      // ついでに誕生日判定
      int birthday = user.BirthMonth * 100 + user.BirthDay;

      if (today == birthday) {
         // The talk number is the event's position in Enum.GetValues order, not its enum value.
         // Birthday is located the same way.
         var enums = System.Enum.GetValues(typeof(CharaInfo.Talk.Event));
         no = System.Array.IndexOf(enums, CharaInfo.Talk.Event.Birthday);
      } else {
         // Without a birthday, every event whose value equals today's code is collected by
         // position, and one is picked at random. If none match, no stays -1.
         int count = 0;
         List<int> temps = new List<int>();
         foreach (CharaInfo.Talk.Event ev in System.Enum.GetValues(typeof(CharaInfo.Talk.Event))) {
            if ((int)ev == today) {
               temps.Add(count);
            }
            ++count;
         }
         if (temps.Count > 0) {
            no = temps[Random.Range(0, temps.Count)];
         }
      }
   }

   public void CheckEvent(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      var user = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
      ident = CharaInfo.Talk.Identifier.Event;
      no = -1;

      var now = DateTimeEx.Now;
      int today = now.Month * 100 + now.Day;

      // Matches are collected first so the birthday branch can weigh against them.
      List<int> temps = new List<int>();
      {
         int count = 0;
         foreach (CharaInfo.Talk.Event ev in System.Enum.GetValues(typeof(CharaInfo.Talk.Event))) {
            if ((int)ev == today) {
               temps.Add(count);
            }
            ++count;
         }
      }

      // ついでに誕生日判定
      int birthday = user.BirthMonth * 100 + user.BirthDay;
      if (today == birthday) {
         // When the birthday falls on a day that also has events, there is a 50% chance of the
         // birthday talk. With no matching events, the birthday talk is always chosen.
         if (temps.Count <= 0 || Random.Range(0, 2) == 0) {
            var enums = System.Enum.GetValues(typeof(CharaInfo.Talk.Event));
            no = System.Array.IndexOf(enums, CharaInfo.Talk.Event.Birthday);
         }
      }

      // Runs when the birthday was not chosen or did not apply, and falls back to a random
      // matching event.
      if (no == -1) {
         if (temps.Count > 0) {
            no = temps[Random.Range(0, temps.Count)];
         }
      }
   }

   public void CheckTapNormal(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      ident = CharaInfo.Talk.Identifier.Normal;

      no = 0;
   }

   public void CheckChangeClothes(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      var data = SingletonMono<SaveSystem>.Instance.SaveData.UserData;

      ident = CharaInfo.Talk.Identifier.TapClothes;

      // IsChangeClothes of 1 maps to talk 0 and any other positive value to talk 1. The flag is
      // then cleared in the save data, so the clothes talk plays once per change.
      if (data.IsChangeClothes > 0) {
         // 0: Set1, 1: Set3
         no = data.IsChangeClothes == 1 ? 0 : 1;

         data.IsChangeClothes = 0;
      } else {
         no = -1;
      }
   }

   // メモ机リマインド
   public void CheckMemo(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      ident = CharaInfo.Talk.Identifier.MemoRemind;
      no = -1;

      {
         // The order of today, tomorrow and future memos is shuffled so no category always wins.
         // The first category with any memos decides the result.
         int[] orderArray = new int[]{0, 1, 2};
         orderArray.HxShuffle();

         foreach (int order in orderArray) {
            MemoSystem memoSystem = Singleton<MemoSystem>.Instance;
            List<MemoData>[] dataArray = null;
            if (order == 0) {
               dataArray = new List<MemoData>[] {
                              memoSystem.GetTodayMemo(0),
                              memoSystem.GetTodayMemo(1),
                              memoSystem.GetTodayMemo(2)
                           };
            } else if (order == 1) {
               dataArray = new List<MemoData>[] {
                              memoSystem.GetTomorrowMemo(0),
                              memoSystem.GetTomorrowMemo(1),
                              memoSystem.GetTomorrowMemo(2)
                           };
            } else if (order == 2) {
               dataArray = new List<MemoData>[] {
                              memoSystem.GetFutureMemo(0),
                              memoSystem.GetFutureMemo(1),
                              memoSystem.GetFutureMemo(2)
                           };
            }
            // CheckMemoData returns 0 for a single memo or 1 for several. Adding order times 2
            // gives talk numbers 0 to 5; for example, several tomorrow memos give 1 plus 2, which
            // is 3.
            no = CheckMemoData(dataArray, ref argument);
            if (no >= 0) {
               no += order * 2;
               break;
            }
         }
      }
   }

   /// <summary>
   /// Takes one memo list per tab, three in CheckMemo. It returns -1 and leaves argument untouched
   /// when all lists are empty.
   /// </summary>
   private int CheckMemoData(List<MemoData>[] dataList, ref object[] argument) {
      MemoSystem memoSystem = Singleton<MemoSystem>.Instance;

      int totalCount = 0;
      foreach (var dataListItem in dataList) {
         totalCount += dataListItem.Count;
      }

      if (totalCount == 1) {
         // With exactly one memo, the arguments are its tab name and its shortened title.
         for (int no = 0, len = dataList.Length; no < len; ++no) {
            if (dataList[no].Count > 0) {
               var data = dataList[no][0];
               argument = new object[] { GetMemoTabName(no), GetMemoTitle(data.memoText) };
               return 0;
            }
         }
      } else if (totalCount > 1) {
         // Finds the last tab that has memos so its entry can end the sentence with a full stop
         // instead of a comma and line break.
         int no = -1;
         for (int i = 0, len = dataList.Length; i < len; ++i) {
            if (dataList[i].Count > 0) {
               no = i;
            }
         }

         string arg = string.Empty;
         for (int i = 0, len = dataList.Length; i < len; ++i) {
            if (dataList[i].Count > 0) {
               if (no != i) {
                  // For example, 2 memos in the first tab and 1 in the third produce Tab1Name,
                  // then に2件、 and a newline, followed by Tab3Name and に1件。, packed as a single
                  // argument.
                  arg += GetMemoTabName(i) + "に" + dataList[i].Count + "件、\n";
               } else {
                  arg += GetMemoTabName(i) + "に" + dataList[i].Count + "件。";
               }
            }
         }

         argument =  new object[] { arg };

         return 1;
      }

      return -1;
   }

   /// <summary>
   /// Tab indices 0 to 2 map to the three tab names stored in the save data. Any other index yields
   /// an empty string.
   /// </summary>
   private string GetMemoTabName(int no) {
      if (no == 0) {
         return SingletonMono<SaveSystem>.Instance.SaveData.Tab1Name;
      } else if (no == 1) {
         return SingletonMono<SaveSystem>.Instance.SaveData.Tab2Name;
      } else if (no == 2) {
         return SingletonMono<SaveSystem>.Instance.SaveData.Tab3Name;
      } else {
         return string.Empty;
      }
   }

   /// <summary>
   /// Keeps only the text before the first newline and then cuts it to at most 12 characters. For
   /// example, a 20-character first line followed by more lines becomes its first 12 characters.
   /// </summary>
   private string GetMemoTitle(string text) {
      var firstNewLine = text.IndexOf('\n');
      if (firstNewLine < 0) {
         firstNewLine = text.Length;
      }
      if (firstNewLine >= 0) {
         if (firstNewLine < text.Length) {
            text = text.Remove(firstNewLine);
         }

         const int maxTitleLength = 12;
         if (text.Length > maxTitleLength) {
            text = text.Substring(0, maxTitleLength);
         }
      }

      return text;
   }

   // カレンダーリマインド
   public void CheckCalender(out CharaInfo.Talk.Identifier ident, out int no, out object[] argument) {
      argument = null;

      ident = CharaInfo.Talk.Identifier.CalendarRemind;
      no = -1;

      {
         // Shuffles the order of not-yet-started today, finished today and tomorrow checks, and
         // stops at the first one that finds an event. The returned 0, 1 or 2 is the talk number.
         int[] orderArray = new int[]{0, 1, 2};
         orderArray.HxShuffle();

         foreach (int order in orderArray) {
            if (order == 0) {
               no = CalenderTodayBefore(ref argument);
            } else if (order == 1) {
               no = CalenderTodayAfter(ref argument);
            } else if (order == 2) {
               no = CalenderTomorrow(ref argument);
            }

            if (no != -1) {
               break;
            }
         }
      }
   }

   /// <summary>
   /// Only the first event in the list is announced, with its name cut to 12 characters; the same
   /// pattern repeats in the two helpers below.
   /// </summary>
   private int CalenderTodayBefore(ref object[] argument) {
      var dataList = Singleton<CalendarSystem>.Instance.GetTodayNotStartedEvent();
      if (dataList.Count > 0) {
         var firstItem = dataList[0];
         string evName = firstItem.name;
         const int maxTitleLength = 12;
         if (evName.Length > maxTitleLength) {
            evName = evName.Substring(0, maxTitleLength);
         }
         argument =  new object[] { evName };
         return 0;
      }

      return -1;
   }

   private int CalenderTodayAfter(ref object[] argument) {
      var dataList = Singleton<CalendarSystem>.Instance.GetTodayFinishedEvent();
      if (dataList.Count > 0) {
         var firstItem = dataList[0];
         string evName = firstItem.name;
         const int maxTitleLength = 12;
         if (evName.Length > maxTitleLength) {
            evName = evName.Substring(0, maxTitleLength);
         }
         argument =  new object[] { evName };
         return 1;
      }

      return -1;
   }

   private int CalenderTomorrow(ref object[] argument) {
      var dataList = Singleton<CalendarSystem>.Instance.GetTomorrowEvent();
      if (dataList.Count > 0) {
         var firstItem = dataList[0];
         string evName = firstItem.name;
         const int maxTitleLength = 12;
         if (evName.Length > maxTitleLength) {
            evName = evName.Substring(0, maxTitleLength);
         }
         argument =  new object[] { evName };
         return 2;
      }

      return -1;
   }
}
