/*
 * Builds and manages the album's photo grid from the saved path list, with one PhotoItem per path
 * in reverse order, so the last saved path comes first. Tapping an item opens DetailView with the
 * open animation. The garbage button switches every item into delete-selection mode, and the
 * delete button removes checked photos after a confirmation dialog. After a removal, the photo
 * count and the empty-album message are refreshed from save data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LineUp : MonoBehaviour
{
    public delegate void ToActiveDelegate();

    [SerializeField]
    private GameObject photoPrefab;

    [SerializeField]
    private GameObject photoParent;

    [SerializeField]
    private GameObject cancelButton;

    [SerializeField]
    private GameObject deleteButton;

    [SerializeField]
    private GameObject garbage;

    [SerializeField]
    private DetailView detailView;

    [SerializeField]
    private TextMeshProUGUI nowSheets;

    [SerializeField]
    private SoundSe[] soundSE;

    [SerializeField]
    private GameObject noPhotoText;

    [SerializeField]
    private AlbumUITweenManager UITweenManager;

    /*
     * DIALOG
     */
    private readonly string[] DialogButtons = { "はい", "いいえ" };

    /* 
     * CONTENT SIZE FITTER
     */
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] GridLayoutGroup gridLayout;
    [SerializeField] Canvas canvas;

    /// <summary>
    /// In grid order, index 0 holds the last path of the saved list.
    /// </summary>
    private List<PhotoItem> itemList = new List<PhotoItem>();

    public List<PhotoItem> ItemList
    {
        get { return itemList; }
    }

    public void Init(List<string> list)
    {
        for (int i = list.Count - 1; i > -1; --i)
        {
            GameObject photoObject = Instantiate(photoPrefab, photoParent.transform);
            PhotoItem item = photoObject.GetComponent<PhotoItem>();

            // Each item is handed OpenDetail and ToButtonActiveMode as its callbacks.
            item.Init(list[i], OpenDetail, ToButtonActiveMode);

            itemList.Add(item);
        }

        SheetsCount();
    }

    public void OpenDetail(string relativePath, PhotoItem item)
    {
        this.detailView.Enable(relativePath, item);

        // The detail images appear only when the open animation's callback calls ShowImage.
        UITweenManager.StartOpenAnimation(item.PhotoRawImage.gameObject.GetComponent<RectTransform>(), item.PhotoRawImage.texture, () => { detailView.ShowImage(); });
    }

    public PhotoItem GetItem(string relativePath)
    {
        // Linear search by path; returns the first match, or null if no item has that path.
        foreach(PhotoItem p in itemList)
        {
            if(p.RelativePath == relativePath)
            {
                return p;
            }
        }

        return null;
    }

    public void AdjustScrollRect(PhotoItem item)
    {
        // 何段目にあるか計算(0スタート)
        float nowLine = itemList.IndexOf(item) / 3;

        // 画像の段数
        float sumLine = (itemList.Count + 2) / 3;

        // The divisions are integer, with three photos per row. For example, index 7 of 10 items
        // gives row 7/3 = 2 and (10+2)/3 = 4 rows, so the scroll position becomes 1 - 2/3, about
        // 0.33. With one row or fewer, the position is left alone.
        if (sumLine <= 1f) return;

        // 上から何段目か割合で求める
        scrollRect.verticalNormalizedPosition = 1.0f - nowLine / (sumLine - 1f);
    }

    public void SheetsCount()
    {
        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        int sheets = saveData.SavedImageFilePathList.Count;

        if (sheets <= 0)
        {
            noPhotoText.SetActive(true);
        } else
        {
            noPhotoText.SetActive(false);
        }

        nowSheets.text = sheets.ToString();
    }

    public void DeleteItem(PhotoItem item)
    {
        for (int i = 0; i < this.itemList.Count; ++i)
        {
            if (item == this.itemList[i])
            {
                // The cell's GameObject is destroyed and its entry removed, so the list and the
                // grid stay in step.
                Destroy(this.itemList[i].gameObject);
                this.itemList.RemoveAt(i);
            }
        }
        // Leaving delete mode also hides the delete button and brings back the garbage button.
        OnCancel();
        SheetsCount();
    }

    public void ToButtonActiveMode()
    {
        // Shows the delete button if any item is checked, stopping at the first checked one. With
        // an empty list the button is left as it was.
        foreach (PhotoItem singleItem in itemList)
        {
            if (singleItem.IsChecked)
            {
                deleteButton.SetActive(true);
                break;
            }
            else
                deleteButton.SetActive(false);
        }
    }

    public void OnGarbage()
    {
        foreach (PhotoItem item in itemList)
        {
            item.ChangeSelectMode(PhotoItem.Mode.Delete);
        }
        garbage.SetActive(false);
        cancelButton.SetActive(true);
    }

    public void OnCancel()
    {
        foreach (PhotoItem item in itemList)
        {
            item.ChangeSelectMode(PhotoItem.Mode.Detail);
        }
        garbage.SetActive(true);
        cancelButton.SetActive(false);
        deleteButton.SetActive(false);
    }

    public void OnChangeSound()
    {
        this.soundSE[1].Play();
    }

    public void OnDelete()
    {
        // i advances only when an item is kept, because DeleteItem removes the current item and
        // the next one shifts down to index i.
        for (int i = 0; i < itemList.Count;)
        {
            if (itemList[i].IsChecked)
            {
                itemList[i].DeletePhoto();
                this.DeleteItem(itemList[i]);
            }
            else
                ++i;
        }

        this.deleteButton.SetActive(false);
    }

    public void Dialog()
    {
        this.soundSE[0].Play();

        // Button index 0 is "はい"; only that choice triggers the deletion.
        SingletonMono<DialogSystem>.Instance.Show("選択された写真を削除します\n本当によろしいですか？", DialogButtons, (int v) => {
            if (v == 0)
            {
                OnDelete();
            }
        }, DialogSystem.Layout.Title);
    }
}
