/*
 * Shows a full-screen photo viewer with three slots (left, centre, right) that the user swipes
 * between. Enable fills the centre with the chosen photo and the side slots with the adjacent
 * paths from the saved path list, loading each file asynchronously into a slot's RawImage. When a
 * drag is released, PointerUp picks the swipe direction and offsets the content by one width.
 * PhotoShift then rotates textures between slots and loads the next neighbour, while Update eases
 * the content back to zero. Disable and DeletePhoto close the view, destroy the slot textures and
 * hand control back to the album scene through its IsOpen flag.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DetailView : MonoBehaviour
{
    public delegate void EnableDelegate(string fileName, PhotoItem dItem);

    private const float MoveSpeed = 10.0f;
    /// <summary>
    /// Indices into detailViewItem. The left slot holds the next path in the saved list and the
    /// right slot holds the previous one.
    /// </summary>
    private const int ItemLeft = 0;
    private const int ItemCenter = 1;
    private const int ItemRight = 2;

    [SerializeField]
    private GameObject backObject;

    /// <summary>
    /// Direction of the last release; Update animates the content toward zero whenever this is not
    /// None.
    /// </summary>
    private enum Shift
    {
        None,
        Right,
        Center,
        Left,
    }

    //--------------------------------
    // VARIABLE
    //--------------------------------

    public AlbumScene albumScene;

    [SerializeField]
    private DetailViewItem[] detailViewItem;

    [SerializeField]
    private LineUp lineUp;

    private string relativePath;

    [SerializeField]
    private TextMeshProUGUI dateText;

    private PhotoItem item;

    [SerializeField]
    private RectTransform contentTransform;

    [SerializeField]
    private RectTransform CenterTransform;

    [SerializeField]
    private SoundSe[] soundSE;

    [SerializeField]
    private AlbumUITweenManager UITweenManager;

    private readonly string[] DialogButtons = { "はい", "いいえ" };

    private string leftFileName = string.Empty;

    private string rightFileName = string.Empty;

    /// <summary>
    /// Copy of the saved path list, refreshed from save data whenever ListCheck runs.
    /// </summary>
    private List<string> list = new List<string>();

    /// <summary>
    /// True while the viewer is shown; Update accepts Escape only when this is set.
    /// </summary>
    private bool isOpen = false;

    private Shift shift = Shift.None;

    //--------------------------------
    // LIFECYCLE
    //--------------------------------

    public void Enable(string relativePath, PhotoItem item)
    {
        this.gameObject.SetActive(true);

        this.soundSE[0].Play();

        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        list = saveData.SavedImageFilePathList;

        int index = ListCheck(relativePath);

        // Index 0 has no previous path, so the right slot is cleared. Likewise, the last index has
        // no next path for the left slot.
        if (index - 1 > -1)
        {
            rightFileName = list[index - 1];
            if (rightFileName != null)
            {
                StartCoroutine(AsyncLoadPhoto(detailViewItem[ItemRight].PhotoImage, rightFileName));
            }
        } else
        {
            detailViewItem[ItemRight].Indicate(null);
        }

        if (index + 1 < list.Count)
        {
            leftFileName = list[index + 1];
            if (leftFileName != null)
            {
                StartCoroutine(AsyncLoadPhoto(detailViewItem[ItemLeft].PhotoImage, leftFileName));
            }
        } else
        {
            detailViewItem[ItemLeft].Indicate(null);
        }

        if (relativePath != null)
        {
            StartCoroutine(AsyncLoadPhoto(detailViewItem[ItemCenter].PhotoImage, relativePath));
        }

        this.dateText.text = "撮影日:";
        this.dateText.text += LoadPhoto.PhotoDate(relativePath);

        this.relativePath = relativePath;

        this.item = item;

        // Images stay hidden while the open animation plays; LineUp.OpenDetail passes ShowImage as
        // that animation's completion callback.
        HideImage();
        this.isOpen = true;
        albumScene.IsOpen = false;
    }

    //写真の読み込み
    public IEnumerator AsyncLoadPhoto(RawImage photoImage, string relativePath)
    {
        // Resolves the stored relative path to a file path. If the file is missing, it logs and
        // leaves the slot's current texture unchanged.
        string directoryPath;
        string filePath;
        PhotoIOSystem.GetPath(relativePath, out directoryPath, out filePath);

        if (!System.IO.File.Exists(filePath))
        {
            Debug.Log("写真がない" + filePath);
            yield break;
        }

        WWW www = new WWW("file://" + filePath);

        // Polls the request once per frame, at end of frame, until the file read completes.
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // The texture is created square at screen width, then LoadImageIntoTexture replaces it
        // with the decoded image. This view owns the texture and destroys it on close, on delete,
        // or when its slot rotates out.
        Texture2D texture = new Texture2D(Screen.width, Screen.width, TextureFormat.ARGB32, false);
        www.LoadImageIntoTexture(texture);
        if (texture == null)
        {
            yield break;
        }

        photoImage.texture = texture;
        www.Dispose();
    }

    public void ShowImage()
    {
        foreach (DetailViewItem dItem in detailViewItem) {
            dItem.PhotoImage.enabled = true;
        }
    }

    public void HideImage()
    {
        foreach (DetailViewItem dItem in detailViewItem)
        {
            dItem.PhotoImage.enabled = false;
        }
    }

    public void Disable()
    {
        this.soundSE[1].Play();

        // Looks up the grid cell for the photo shown now, which can differ from the one opened
        // after swiping. The grid is scrolled to it so the close animation has a visible target.
        PhotoItem targetItem = lineUp.GetItem(relativePath);

        lineUp.AdjustScrollRect(targetItem);

        // Textures are destroyed only in the completion callback, because the close animation
        // displays the centre texture until it ends.
        UITweenManager.StartCloseAnimation(detailViewItem[ItemCenter].GetComponent<RectTransform>(), targetItem.gameObject.GetComponent<RectTransform>(), detailViewItem[ItemCenter].PhotoImage.texture, () => {
            Destroy(detailViewItem[ItemLeft].PhotoImage.texture);
            Destroy(detailViewItem[ItemCenter].PhotoImage.texture);
            Destroy(detailViewItem[ItemRight].PhotoImage.texture);
            System.GC.Collect();
        });

        // The viewer hides at once; the shrinking photo is drawn by the tween manager's own
        // object.
        this.gameObject.SetActive(false);

        this.isOpen = false;

        albumScene.IsOpen = true;
    }

    public void DeletePhoto()
    {
        // On failure a popup is shown and the viewer stays open on the same photo.
        bool isSuccess = Singleton<PhotoIOSystem>.Instance.DeletePhoto(relativePath);
        if (false == isSuccess)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の削除に失敗しました");
            return;
        }

        this.lineUp.DeleteItem(item);

        Destroy(detailViewItem[ItemLeft].PhotoImage.texture);
        Destroy(detailViewItem[ItemCenter].PhotoImage.texture);
        Destroy(detailViewItem[ItemRight].PhotoImage.texture);

        this.gameObject.SetActive(false);

        this.isOpen = false;

        albumScene.IsOpen = true;
    }

    public void Dialog()
    {
        this.soundSE[0].Play();

        SingletonMono<DialogSystem>.Instance.Show("この写真を削除します\n本当によろしいですか？", DialogButtons, (int v) => {
            // 0 is the first button, "はい", so only that choice deletes.
            if (v == 0)
            {
                DeletePhoto();
            }
        }, DialogSystem.Layout.Title);
    }

    public void ContentShift(Vector2 pos)
    {
        // Positive x means the content is dragged right, revealing the left slot; negative x
        // reveals the right slot.
        float left = contentTransform.localPosition.x;

        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        list = saveData.SavedImageFilePathList;

        int index = ListCheck(relativePath);

        if (index >= 0)
        {
            // Dragging toward a slot without a texture snaps the content back to centre, so the
            // user cannot swipe past either end of the list.
            if (left > 0 && !detailViewItem[ItemLeft].CheckTexture)
            {
                contentTransform.localPosition = new Vector3(0, 0, 0);
            }
            if (left < 0 && !detailViewItem[ItemRight].CheckTexture)
            {
                contentTransform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    public void PointerUp()
    {
        shift = Shift.None;
        float nowPos = contentTransform.localPosition.x;

        float width = CenterTransform.rect.width;

        // The swipe threshold is 8 percent of the slot width. For example, width 1000 gives 80:
        // releasing at x = 120 jumps the content to 120 - 1000 = -880 with Shift.Left. PhotoShift
        // then moves the left texture into the centre, so the photo stays put on screen while
        // Update eases to zero.
        float part = width * 0.08f;

        if (part < nowPos)
        {
            nowPos += -width;
            contentTransform.localPosition = new Vector3(nowPos, 0, 0);
            shift = Shift.Left;
        }
        else if (-part > nowPos)
        {
            nowPos += width;
            contentTransform.localPosition = new Vector3(nowPos, 0, 0);
            shift = Shift.Right;
        }
        else
        {
            shift = Shift.Center;
        }
        PhotoShift();
    }

    public void PhotoShift()
    {
        // This is the index of the photo shown before the shift, because relativePath is updated
        // only further down.
        int index = ListCheck(relativePath);

        if (shift == Shift.Left)
        {
            this.soundSE[2].Play();
            // The right slot's texture leaves view, so it is destroyed before that slot receives
            // the centre's texture.
            Destroy(detailViewItem[ItemRight].PhotoImage.texture);
            detailViewItem[ItemRight].IndicateTex(detailViewItem[ItemCenter].Texture);
            detailViewItem[ItemCenter].IndicateTex(detailViewItem[ItemLeft].Texture);
            // The new left neighbour is two past the old index, because the old left photo (index
            // + 1) is now in the centre.
            if (index + 2 < list.Count)
            {
                leftFileName = list[index + 2];
                if (leftFileName != null)
                {
                    StartCoroutine(AsyncLoadPhoto(detailViewItem[ItemLeft].PhotoImage, leftFileName));
                }
            } else
            {
                detailViewItem[ItemLeft].Indicate(null);
            }

            this.relativePath = list[index + 1];
            // lineUp.ItemList is in reverse order of the saved list, so moving forward in the
            // saved list means stepping back one in the grid list.
            for (int i = 0; i < lineUp.ItemList.Count; i++) {
                if (item == lineUp.ItemList[i])
                {
                    item = lineUp.ItemList[i-1];
                    break;
                }
            }
        }

        if (shift == Shift.Right)
        {
            this.soundSE[2].Play();
            Destroy(detailViewItem[ItemLeft].PhotoImage.texture);
            detailViewItem[ItemLeft].IndicateTex(detailViewItem[ItemCenter].Texture);
            detailViewItem[ItemCenter].IndicateTex(detailViewItem[ItemRight].Texture);
            if (index - 2 > -1)
            {
                rightFileName = list[index - 2];
                if (rightFileName != null)
                {
                    StartCoroutine(AsyncLoadPhoto(detailViewItem[ItemRight].PhotoImage, rightFileName));
                }
            } else
            {
                detailViewItem[ItemRight].Indicate(null);
            }

            this.relativePath = list[index - 1];
            for (int i = 0; i < lineUp.ItemList.Count; i++)
            {
                if (item == lineUp.ItemList[i])
                {
                    item = lineUp.ItemList[i + 1];
                    break;
                }
            }
        }

        // Refreshed on every release, including Center, where the photo stays the same.
        this.dateText.text = "撮影日:";
        this.dateText.text += LoadPhoto.PhotoDate(relativePath);
    }

    /// <summary>
    /// Searches from the end and returns the last index whose path matches, or -1 if none matches.
    /// It also refreshes list from save data.
    /// </summary>
    int ListCheck(string fileName)
    {
        SaveData saveData = SingletonMono<SaveSystem>.Instance.SaveData;
        list = saveData.SavedImageFilePathList;

        for (int i = list.Count - 1; i > -1; --i)
        {
            if (fileName == list[i])
                return i;
        }
        return -1;
    }

    public void Update()
    {
        if (Shift.None != shift)
        {
            float nowPos = contentTransform.localPosition.x;
            float width = CenterTransform.rect.width;

            if (nowPos > 0)
            {
                // Each frame moves toward zero by (10 + 10 * |x|) units per second. For example,
                // from x = -880 with a 0.016 second frame the step is about 141 units. The
                // constant term lets the content reach zero in finite time, where it is clamped
                // and the shift ends.
                nowPos -= (MoveSpeed + nowPos * MoveSpeed) * Time.deltaTime;
                if (nowPos <= 0)
                {
                    nowPos = 0;
                    shift = Shift.None;
                }
            }
            else
            {
                nowPos += (MoveSpeed + -(nowPos * MoveSpeed)) * Time.deltaTime;
                if (nowPos >= 0)
                {
                    nowPos = 0;
                    shift = Shift.None;
                }
            }
            contentTransform.localPosition = new Vector3(nowPos, 0, 0);
        }

        // Escape closes the viewer the same way as the close button, but only while it is open.
        if(InputSystem.GetEscapeDown() && this.isOpen == true)
        {
            this.Disable();
        }
    }

    /// <summary>
    /// Stops any easing, so Update does not fight the user's new drag.
    /// </summary>
    public void PointerDown()
    {
        shift = Shift.None;
    }
}
