/*
 * Refreshes the album screen's three tabs. The reminiscence and letter tabs stay locked until the
 * save data's relation level reaches a threshold, and each tab is colored by whether it is
 * selected or has new letters. The class also resets the lineup selection and can hide the select,
 * cancel and delete buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlbumTab : MonoBehaviour
{
	public Toggle albumTab;

	public Toggle reminiscenceTab;

	public Toggle letterTab;

	public TextMeshProUGUI reminiscenceTabText;

	public TextMeshProUGUI letterTabText;

	public SkinColor albumTabSkinColor;

	public SkinColor reminiscenceTabSkinColor;

	public SkinColor letterTabSkinColor;

	public GameObject selectButton;

	public GameObject cancelButton;

	public GameObject deleteButton;

	public LineUp lineUp;

	public LetterItem[] letterItems;

	/// <summary>
	/// Minimum RelationLevel, inclusive, at which the reminiscence and letter tabs unlock; with the
	/// default 11, a level of 10 still keeps them locked.
	/// </summary>
	public int needRelationLevelForReminiscenceAndLetter = 11;

	public void CheckHasNew()
	{
		SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
		if (saveData.CharacterData.RelationLevel < this.needRelationLevelForReminiscenceAndLetter)
		{
			this.reminiscenceTab.interactable = false;
			this.letterTab.interactable = false;
			this.reminiscenceTabText.text = "？？？？";
			this.letterTabText.text = "？？？？";
		}
		else
		{
			// The base color is set first so that New_main, from any letter item with HasNew,
			// overrides it; the loop stops at the first such item.
			this.letterTabSkinColor.Change(this.letterTab.isOn ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Main);
			foreach (LetterItem letterItem in this.letterItems)
			{
				if (letterItem.HasNew)
				{
					this.letterTabSkinColor.Change(SkinInfo.Types.Color.New_main);
					break;
				}
			}
		}
		this.albumTabSkinColor.Change(this.albumTab.isOn ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Main);
		this.reminiscenceTabSkinColor.Change(this.reminiscenceTab.isOn ? SkinInfo.Types.Color.Normal : SkinInfo.Types.Color.Main);
	}

	public void SetSelectDeleteVisibility(bool isVisible)
	{
		if (isVisible)
		{
			this.lineUp.OnCancel();
		}
		else
		{
			this.lineUp.OnCancel();
			this.selectButton.SetActive(false);
			this.cancelButton.SetActive(false);
			this.deleteButton.SetActive(false);
		}
	}
}
