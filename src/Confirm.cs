/*
 * Shows one saved photo with its date. Init reads the file through PhotoIOSystem, decodes it into
 * a new texture and puts it on the RawImage, and OnDelete asks for confirmation before deleting
 * the file and invoking onBack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class Confirm : MonoBehaviour
{
    /// <summary>
    /// Index 1 is the yes button; the OnDelete callback depends on this order.
    /// </summary>
    private readonly string[] DeleteConfirmDialogButtons = new string[]{ "いいえ", "はい" };

    public RawImage photoRawImage;
    public AspectRatioFitter aspectRatioFilter;
    public TextMeshProUGUI dateText;
    public UnityEvent onBack = new UnityEvent();
    
    string relativePath = "";

    /// <summary>
    /// 画像の構築と表示
    /// </summary>
    /// <param name="relativePath">PersistentDataPath/Imageからの相対パス</param>
    public bool Init(string relativePath)
    {
        this.relativePath = relativePath;

        // 写真を読み込み
        byte[] bytes = Singleton<PhotoIOSystem>.Instance.ReadPhoto(relativePath);
        if (bytes == null)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の読み込みに失敗しました", string.Empty);
            return false;
        }

        // 作成日時を取得
        System.DateTime? dateTime = Singleton<PhotoIOSystem>.Instance.GetCreationTime(relativePath);

        // 撮影日が取得できなかった場合
        if (!dateTime.HasValue)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("作成日時の取得に失敗しました", string.Empty);
        }

        // 適当な初期化
        Texture2D texture = new Texture2D(2, 2);

        // 読み込みに失敗すればfalseが入る
        bool success = texture.LoadImage(bytes);

        // LoadImage resizes the 2 by 2 placeholder to the image. The old texture is destroyed only
        // after a successful decode, so a false return leaves the previous photo on screen.
        if (success == false)
        {
            Debug.Log("テクスチャの作成に失敗。ファイルが壊れているかPNG/JPGデータではない可能性あり。");
            Destroy(texture);
            return false;
        }

        // 読み込みに成功したら、前の写真を捨てて適用
        Destroy(photoRawImage.texture);
        photoRawImage.texture = texture;

        // 撮影日の表示
        dateText.text = "撮影日 ";
        // A missing date only raises a popup, and the label keeps just its prefix.
        if (dateTime.HasValue)
        {
            dateText.text += dateTime.Value.ToString("yyyy/MM/dd");
        }

        return true;
    }

    public void OnBack()
    {
        onBack.Invoke();
    }

    public void OnDelete()
    {
        // 消去確認ダイアログを表示します.
        SingletonMono<DialogSystem>.Instance.Show
        (
            "この写真を削除しますか？",
            DeleteConfirmDialogButtons,
        i =>
        {
            if (i == 1)
            {
                DeletePhoto();
            }
        },
            DialogSystem.Layout.Title
        );
    }

    /// <summary>
    /// 写真の削除
    /// </summary>
    void DeletePhoto()
    {
        // 写真を削除
        bool success = Singleton<PhotoIOSystem>.Instance.DeletePhoto(relativePath);
        // On failure onBack is not invoked, so the viewer stays on the photo.
        if (success == false)
        {
            Singleton<PopupMessageSystem>.Instance.PopupMessage("写真の削除に失敗しました", string.Empty);
            return;
        }

        // 削除に成功したら戻る
        onBack.Invoke();
    }
}
