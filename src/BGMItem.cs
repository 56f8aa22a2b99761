/*
 * Shows one BGM entry as a toggle in a shared group, colouring its label by state and passing its
 * id to the callback when selected; Init must run before OnClick, which reads the group and
 * callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BGMItem : MonoBehaviour {

	public delegate void OnItemSelected( int soundId );

	[ SerializeField ]
	private Toggle toggle;
	[ SerializeField ]
	private TextMeshProUGUI text;

	[ SerializeField ]
	private SkinColor skinText;

	public bool IsOn { get { return toggle.isOn && gameObject.activeSelf; } }
	public SoundInfo.BgmData.BgmDataParam Param { get { return param; } }


    private SoundInfo.BgmData.BgmDataParam param;
	private OnItemSelected itemSelected;

	private bool isExecute = false;

	public void Init( ToggleGroup toggleGroup, OnItemSelected selectedCB ) {
		toggle.group = toggleGroup;
		itemSelected = selectedCB;
	}


	public void Enable( SoundInfo.BgmData.BgmDataParam param, bool toggleOn ) {
		
		if ( !gameObject.activeSelf ) {
			gameObject.SetActive ( true );
		}

		this.toggle.isOn = toggleOn;
		this.text.text = param.name;

		this.param = param;

        skinText.Change(toggleOn ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Deactive_sub);
	}

	public void Disable() {
		if ( gameObject.activeSelf ) {
			gameObject.SetActive ( false );
		}
	}

	public void OnClick(bool val) {
		// Turning off the last lit toggle in a group that allows switch-off forces it back on, so
		// one entry stays selected.
		if ( !val && !toggle.group.AnyTogglesOn() && toggle.group.allowSwitchOff ) {
			toggle.isOn = true;
			val = toggle.isOn;
		}

        skinText.Change(val ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Deactive_sub);

        // Only an active item that Enable has given data reports its id.
        if ( val && gameObject.activeInHierarchy && this.param != null ) {
			itemSelected.Invoke( param.id );
		}
	}

}
