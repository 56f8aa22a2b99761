/*
 * Exposes eight sliders that read and write shared static tilt-tuning values used by the
 * character's normal state, plus two pass-throughs that start and stop a shake on a linked
 * character. Awake copies the current static values into the sliders and then subscribes each
 * slider, so any later change runs UpdateValue, which writes all eight values back and refreshes
 * every label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DebugMenu : MonoBehaviour
{
    /// <summary>
    /// Sliders named Max map to the Offset1 statics and those named Mid map to the Offset2 statics;
    /// Time1 and Time2 map to the two revert durations.
    /// </summary>
    public Slider GyroXMax;
    public Slider GyroYMax;
    public Slider GyroAMax;
    public Slider GyroAMid;
    public Slider GyroXMid;
    public Slider GyroYMid;
    public Slider GyroTime1;
    public Slider GyroTime2;

    public TextMeshProUGUI GyroXMaxText;
    public TextMeshProUGUI GyroYMaxText;
    public TextMeshProUGUI GyroAMaxText;
    public TextMeshProUGUI GyroAMidText;
    public TextMeshProUGUI GyroXMidText;
    public TextMeshProUGUI GyroYMidText;
    public TextMeshProUGUI GyroTime1Text;
    public TextMeshProUGUI GyroTime2Text;

    public Character character;

    public void Awake()
    {
        // Assigning a slider value clamps it to that slider's min and max, so a static outside the
        // range shows clamped and is overwritten with the clamped value once any slider changes.
        GyroXMax.value = CharaStateNormalStaticValues.TiltPositionXOffset1;
        GyroXMid.value = CharaStateNormalStaticValues.TiltPositionXOffset2;
        GyroYMax.value = CharaStateNormalStaticValues.TiltPositionYOffset1;
        GyroYMid.value = CharaStateNormalStaticValues.TiltPositionYOffset2;
        GyroAMax.value = CharaStateNormalStaticValues.TiltAngleZDegreeOffset1;
        GyroAMid.value = CharaStateNormalStaticValues.TiltAngleZDegreeOffset2;
        GyroTime1.value = CharaStateNormalStaticValues.RevertTiltMoveTimeSec1;
        GyroTime2.value = CharaStateNormalStaticValues.RevertTiltMoveTimeSec2;

        // Listeners are attached after the sliders are seeded, so the seeding above does not run
        // these handlers, and the labels keep their authored text until the first change.
        GyroXMax.onValueChanged.AddListener(x => UpdateValue());
        GyroXMid.onValueChanged.AddListener(x => UpdateValue());
        GyroYMax.onValueChanged.AddListener(x => UpdateValue());
        GyroYMid.onValueChanged.AddListener(x => UpdateValue());
        GyroAMax.onValueChanged.AddListener(x => UpdateValue());
        GyroAMid.onValueChanged.AddListener(x => UpdateValue());
        GyroTime1.onValueChanged.AddListener(x => UpdateValue());
        GyroTime2.onValueChanged.AddListener(x => UpdateValue());
    }

    /// <summary>
    /// Ignores which slider moved and rewrites every static and every label from the current slider
    /// values.
    /// </summary>
    public void UpdateValue()
    {
        CharaStateNormalStaticValues.TiltPositionXOffset1 = GyroXMax.value;
        CharaStateNormalStaticValues.TiltPositionXOffset2 = GyroXMid.value;
        CharaStateNormalStaticValues.TiltPositionYOffset1 = GyroYMax.value;
        CharaStateNormalStaticValues.TiltPositionYOffset2 = GyroYMid.value;
        CharaStateNormalStaticValues.TiltAngleZDegreeOffset1 = GyroAMax.value;
        CharaStateNormalStaticValues.TiltAngleZDegreeOffset2 = GyroAMid.value;
        CharaStateNormalStaticValues.RevertTiltMoveTimeSec1 = GyroTime1.value;
        CharaStateNormalStaticValues.RevertTiltMoveTimeSec2 = GyroTime2.value;

        GyroXMaxText.text = "X ジャイロ左右移動量\n最大値(傾ききった時の移動量):" + GyroXMax.value.ToString();
        GyroYMaxText.text = "Y ジャイロ下移動量\n最大値(傾ききった時の移動量):" + GyroYMax.value.ToString();
        GyroAMaxText.text = "Angle ジャイロ回転量\n最大値(傾ききった時の回転量):" + GyroAMax.value.ToString();
        GyroAMidText.text = "MiddleAngle ジャイロ回転\n戻り中間値:" + GyroAMid.value.ToString();
        GyroXMidText.text = "MiddleX ジャイロ左右移動量\n戻り中間値:" + GyroXMid.value.ToString();
        GyroYMidText.text = "MiddleY ジャイロ下移動量\n戻り中間値:" + GyroYMid.value.ToString();
        GyroTime1Text.text = "Time1 ジャイロ傾ききった値～中間値\n到達時間:" + GyroTime1.value.ToString();
        GyroTime2Text.text = "Time2 ジャイロ中間～初期値\n到達時間:" + GyroTime2.value.ToString();
    }

    public void OnShakeStart()
    {
        character.OnShakeStart();
    }

    public void OnShakeEnd()
    {
        character.OnShakeEnd();
    }
}
