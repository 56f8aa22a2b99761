/*
 * Links two scroll selectors to the saved birthday. Start centres them on the stored month and
 * day, converting the 1-based saved values to 0-based positions. Save adds 1 back when writing to
 * the user data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class UserInputBirthday : InputSave
{
    [SerializeField]
    private VerticalScroll birthdayMonth = default;
    [SerializeField]
    private VerticalScroll birthdayDay = default;

    /// <summary>
    /// Day counts for months 0 to 11. February has 29 so that a 29th birthday can be chosen.
    /// </summary>
    readonly int[] MonthDay =
    {
        31,29,31,
        30,31,30,
        31,31,30,
        31,30,31,
    };

    void Start()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        birthdayMonth.CenterContent = userData.BirthMonth - 1;
        birthdayDay.CenterContent = userData.BirthDay - 1;
    }

    public void OnInputBirthMonth(int month)
    {
        // The month is used directly as a 0-based index, so 1 gives 29 days. A value above 11
        // throws.
        birthdayDay.MaxContentCount = MonthDay[month];
    }
    public override bool Save()
    {
        UserData userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        userData.BirthMonth = birthdayMonth.CurrectContentNo + 1;
        userData.BirthDay = birthdayDay.CurrectContentNo + 1;
        return true;
    }
}
