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
			this.letterTabSkinColor.Change((SkinInfo.Types.Color)((!this.letterTab.isOn) ? 2 : 0));
			foreach (LetterItem letterItem in this.letterItems)
			{
				if (letterItem.HasNew)
				{
					this.letterTabSkinColor.Change(SkinInfo.Types.Color.New_main);
					break;
				}
			}
		}
		this.albumTabSkinColor.Change((SkinInfo.Types.Color)((!this.albumTab.isOn) ? 2 : 0));
		this.reminiscenceTabSkinColor.Change((SkinInfo.Types.Color)((!this.reminiscenceTab.isOn) ? 2 : 0));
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
