/*
 * Shows the sync rate as text and switches a direction effect on or off. Switching the effect off
 * reloads the text from save data, so a value set through SetShowSync during a direction is
 * replaced by the stored sync.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// ホームのシンクロ率表示
/// </summary>
public class HomeSync : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI syncText;
	[SerializeField]
	private GameObject directionEffect;

	private void Awake()
	{
		SetShowSync(SingletonMono<SaveSystem>.Instance.SaveData.UserData.Sync);
		directionEffect.SetActive(false);
	}

	/// <summary>
	/// 演出中の表示
	/// </summary>
	public void OnDirection(bool isDirection)
	{
		directionEffect.SetActive(isDirection);
		if (!isDirection)
		{
			SetShowSync(SingletonMono<SaveSystem>.Instance.SaveData.UserData.Sync);
		}
	}

	public void SetShowSync(int sync)
	{
		syncText.text = sync.ToString();
	}
}
