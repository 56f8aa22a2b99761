/*
 * A selectable row in the alarm sound list. Init joins its toggle to a shared toggle group and
 * stores the selection callback. Enable shows the row with a sound entry and a starting state, and
 * Disable hides it. OnClick gets the toggle's new state, recolors the label and reports the chosen
 * sound's id through the callback.
 */
using UnityEngine.UI;
using TMPro;

using UnityEngine;

public class AlarmSoundItem : MonoBehaviour {

    [SerializeField]
    Toggle toggle;
    [SerializeField]
    TextMeshProUGUI text;
    [SerializeField]
    SkinColor skinText;

    SoundInfo.Alarm.AlarmParam param;

    public delegate void OnItemSelected(int soundId);
    OnItemSelected itemSelected;
    public bool IsOn
    {
        // A hidden row counts as off even if its toggle is still on, so a hidden row is never read
        // as the current selection.
        get { return toggle.isOn && gameObject.activeSelf; }
    }
    public SoundInfo.Alarm.AlarmParam Param
    {
        get { return param; }
    }

    public void Init(ToggleGroup toggleGroup, OnItemSelected selectedCB)
    {
        toggle.group = toggleGroup;
        itemSelected = selectedCB;
    }

    public void Enable(SoundInfo.Alarm.AlarmParam param, bool toggleOn)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        toggle.isOn = toggleOn;
        text.text = param.name;
        this.param = param;
        skinText.Change(toggleOn ? SkinInfo.Types.Color.Main : SkinInfo.Types.Color.MAX);
    }

    public void Disable()
    {
        if (!gameObject.activeSelf)
            return;

        gameObject.SetActive(false);
    }

    bool isExecute;
    public void OnClick(bool enable)
    {
        // isExecute stops re-entry: setting toggle.isOn below raises the toggle's change event,
        // and that nested OnClick returns at once.
        if (isExecute)
            return;

        isExecute = true;
        // If turning this row off would leave the group with nothing on, and the group allows
        // that, the row switches itself back on so one sound stays selected.
        if (!enable && toggle.group.AnyTogglesOn() == false && toggle.group.allowSwitchOff == true)
        {
            toggle.isOn = true;
            enable = toggle.isOn;
        }
        skinText.Change(enable ? SkinInfo.Types.Color.Main : SkinInfo.Types.Color.MAX);

        // The callback needs Init to have run first, since itemSelected is null until then.
        if (enable && gameObject.activeInHierarchy && param != null)
        {
            itemSelected(param.id);
        }
        isExecute = false;
    }
}
