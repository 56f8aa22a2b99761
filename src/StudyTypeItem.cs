/*
 * One study choice button. It shows the required sync and greys out and blocks selection while
 * current sync is below it; otherwise it shows the truncated success percentage. A click passes
 * the stored study parameters to the callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StudyTypeItem : MonoBehaviour
{
	private const float EnableAlpha = 1f;
	private const float DisableAlpha = 0.5f;

	public delegate void SelectCallback( StudyInfo.Study.StudyParam param );

	private StudyInfo.Study.StudyParam param;

	[SerializeField]
	Selectable input;	// 選択部分

	[SerializeField]
	CanvasGroup group;	// 選択部分のグループ

	[SerializeField]
	TextMeshProUGUI nameText;	// 名前

	[SerializeField]
	TextMeshProUGUI syncUpperText;	// 同調値整数
	[SerializeField]
	TextMeshProUGUI syncLowerText;	// 同調値小数

	[SerializeField]
	TextMeshProUGUI successText;	// 成功度数

	[SerializeField]
	GameObject cantObj;	// 選択不可能オブジェクト

	SelectCallback slectCallback;

	// 初期化処理
	public void Initialize( StudyInfo.Study.StudyParam param, int nowSync, SelectCallback cb )
	{
		this.param = param;
		this.slectCallback = cb;

		nameText.text = param.name;
		syncUpperText.text = (param.mustSync / 100).ToString();
		syncLowerText.text = "." + (param.mustSync % 100).ToString("D2");

		UpdateInfo(nowSync);
	}

	// 《public》 情報の更新
	public void UpdateInfo( int nowSync )
	{
		// Equal sync is enough; a click also needs a callback.
		bool enable = nowSync >= param.mustSync;
		input.interactable = enable && slectCallback != null;
		group.alpha = enable ? EnableAlpha : DisableAlpha;
		cantObj.SetActive( !enable );

		// Sync arrives in hundredths and the formula takes whole units, so 250 becomes 2.5.
		var sync = (float)nowSync / 100f;
		var percent = StudyScene.CalculateSuccess(sync, param.difficulty, param.level);

		if( enable )
		{
			// The cast truncates, so 98.7 shows as 98.
			successText.text = ((int)percent).ToString();
		}
		else
		{
			successText.text = "---";
		}
	}

	public void OnClick()
	{
		slectCallback( param );
	}
}
