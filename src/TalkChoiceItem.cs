/*
 * One choice entry in a talk choice list. Init stores the click callback and hides the entry. On
 * fills in text, index and value, joins the layout and starts the enable animation. Off plays the
 * exit animation, marking whether this entry was picked, and OnEnd hides it once more. A click
 * passes the stored index back to the callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TalkChoiceItem : MonoBehaviour {
	/// <summary>アニメパラメータ</summary>
	private const string ParamEnable = "Enable";
	/// <summary>アニメパラメータ</summary>
	private const string ParamImmediate = "Immediate";
	/// <summary>アニメパラメータ</summary>
	private const string ParamSelected = "Selected";
	/// <summary>選択肢コールバック</summary>
	public delegate void ChoiceCalBack(int value);

	[SerializeField] private Button button;
	[SerializeField] private TextMeshProUGUI text;
	/// <summary>
	/// Set through Init; OnClick calls it with idx.
	/// </summary>
	[SerializeField] private ChoiceCalBack choice;
	[SerializeField] private Animator animator;
	[SerializeField] private LayoutElement layout;

	private int idx = 0;
	private string value;

	public Button Button { get { return button; } }
	public TextMeshProUGUI Text { get { return text; } }
	public int Idx { get { return idx; } }
	public string Value { get { return value; } }

	public void Init(ChoiceCalBack choiceCB) {
		choice = choiceCB;
		Reset();
	}

	public void Reset() {
		// Hidden entries are left out of the layout so they take no space.
		layout.ignoreLayout = true;
		animator.gameObject.HxSetActive(false);
	}

	public void On(string text, int idx, string value) {
		this.text.text = text;
		this.idx = idx;
		this.value = value;
		layout.ignoreLayout = false;
		animator.gameObject.HxSetActive(true);
		animator.SetBool(ParamEnable, true);
	}

	public void Off(int selected) {
		// Only a shown, enabled entry animates out, so repeated Off calls do nothing more.
		if( animator.gameObject.activeSelf && animator.GetBool(ParamEnable) ) {
			// Selected is true only for the entry whose idx matches the chosen one.
			animator.SetBool(ParamSelected, selected == idx);
			animator.SetBool(ParamEnable, false);
		}
		name = string.Empty;
	}

	public void OnClick() {
		choice(idx);
	}

	public void OnEnd() {
		// Leaves layout.ignoreLayout as it is; Reset or On sets it.
		animator.gameObject.HxSetActive(false);
	}
}
