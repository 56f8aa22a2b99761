/*
 * Cycles a photo timer through off, 3 and 10 seconds on each press. It recolors the button and its
 * label, and GetTimer reports the seconds. Presses are ignored between StartTakingPicture and
 * EndTakingPicture, so the timer cannot change while a shot is in progress.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class TimerButton : MonoBehaviour
{
    public TextMeshProUGUI text               = null;
    public SkinColor skinColor = null;
    public SkinInfo.Types.Color offColor;
    public SkinInfo.Types.Color onColor;

    private Mode mode = Mode.NoTime;

    private bool isTakingPicture = false;

    /// <summary>
    /// The setter only changes the mode: the colors and the label are not refreshed until the next
    /// ChangeTimer.
    /// </summary>
    public Mode TimerMode
    {
        get { return mode; }
        set { mode = value; }
    }

    // タイマー設定ボタンの処理
    public void ChangeTimer()
    {
        if ( isTakingPicture )
        {
            return;
        }

        // Order: NoTime to ThreeSec to TenSec, then back to NoTime. Both timed modes use onColor,
        // and only NoTime uses offColor.
        switch (mode)
        {
            case Mode.NoTime:
                mode = Mode.ThreeSec;
                skinColor.Change( onColor );
                text.color = Singleton<SkinSystem>.Instance.GetColor(onColor);
                break;
            case Mode.ThreeSec:
                mode = Mode.TenSec;
                skinColor.Change( onColor );
                text.color = Singleton<SkinSystem>.Instance.GetColor(onColor);
                break;
            case Mode.TenSec:
                mode = Mode.NoTime;
                skinColor.Change( offColor );
                text.color = Singleton<SkinSystem>.Instance.GetColor(offColor);
                break;
        }

        // The label is set from the new mode, after the switch above has advanced it.
        switch (mode)
        {
            case Mode.NoTime:
                text.text = "OFF";
                break;
            case Mode.ThreeSec:
                text.text = "3";
                break;
            case Mode.TenSec:
                text.text = "10";
                break;
        }
    }

    public void StartTakingPicture()
    {
        isTakingPicture = true;
    }

    public void EndTakingPicture()
    {
        isTakingPicture = false;
    }

    // 現在のタイマーの値を取得する
    public int GetTimer()
    {
        // Maps the mode to seconds, 0, 3 or 10; 0 means the shot is taken at once.
        int retTimer = 0;

        switch (mode)
        {
            case Mode.NoTime:
                retTimer = 0;
                break;
            case Mode.ThreeSec:
                retTimer = 3;
                break;
            case Mode.TenSec:
                retTimer = 10;
                break;
        }

        return retTimer;
    }

    // 現在のタイマーのモード
    public enum Mode
    {
        /// <summary>
        /// NoTime is explicitly 0, so it is the default value of the mode field.
        /// </summary>
        NoTime = 0,
        ThreeSec,
        TenSec
    };
}
