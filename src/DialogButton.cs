/*
 * Plays its sound effect when the dialog button is selected.
 */
using UnityEngine;

/// <summary>
/// ダイアログのボタン.押された時に音を鳴らします
/// </summary>
public class DialogButton : MonoBehaviour
{
	[SerializeField]
	private SoundSe soundSe;

	public void OnSelect()
	{
		soundSe.Play();
	}
}
