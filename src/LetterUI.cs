/*
 * Shows a single letter. Open fills in the title and the body chosen by index, turns CRLF into LF,
 * substitutes player names, resets the body position, plays the open tween, and clears the album
 * scene's IsOpen flag. Close undoes this and refreshes the tab's new markers. Update lets the
 * escape input close a letter that is open.
 */
using UnityEngine;
using TMPro;

public class LetterUI : MonoBehaviour
{
    // アニメーション管理Script
    public AlbumUITweenManager UITweenManager;

    public AlbumScene albumScene;

    // タブ管理(New表示制御に使う)
    public AlbumTab albumTab;

    // タイトルテキストリンク
    public TextMeshProUGUI titleText;

    // 本文テキストリンク
    public TextMeshProUGUI letterBodyText;

    // 本文ねた
    [TextArea(1, 1000)] public string[] letterBody;

    [SerializeField]
    private GameObject backObject;

    [SerializeField]
    private SoundSe[] soundSE;

    // お手紙ビュー開いているかフラグ
    private bool isOpen = false;

    // お手紙スクロールビューの初期位置(Open時にリセットするため)
    private Vector2 initialPos;


    /// <summary>
    /// Start->Update
    /// </summary>
    void Start()
    {
        // Cached once, so each Open puts the body text back at this starting position.
        initialPos = letterBodyText.GetComponent<RectTransform>().localPosition;
    }

    // Letter開く
    public void Open(string title, int letterIndex)
    {
        titleText.text = title;

        // letterIndex indexes letterBody directly, so it must be within the array's bounds.
        letterBodyText.text = letterBody[letterIndex];

        if (letterBodyText.text.Contains("\r\n"))
        {
            letterBodyText.text = letterBodyText.text.Replace("\r\n", "\n");
        }

        if (letterBodyText.text.Contains("<name>"))
        {
            letterBodyText.text = letterBodyText.text.Replace("<name>", SingletonMono<SaveSystem>.Instance.SaveData.UserData.Name);
        }

        if (letterBodyText.text.Contains("<fname>"))
        {
            letterBodyText.text = letterBodyText.text.Replace("<fname>", SingletonMono<SaveSystem>.Instance.SaveData.UserData.FamilyName);
        }

        letterBodyText.GetComponent<RectTransform>().localPosition = initialPos;

        UITweenManager.OpenLetterUI();

        isOpen = true;

        // albumScene.IsOpen is kept opposite to isOpen and is set back to true in Close.
        albumScene.IsOpen = false;
    }

    // Letter閉じる
    public void Close()
    {
        this.soundSE[0].Play();

        // Re-checked on close because opening the letter may just have cleared its new flag.
        albumTab.CheckHasNew();

        UITweenManager.CloseLetterUI();

        isOpen = false;

        albumScene.IsOpen = true;
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // Escape closes the letter only while it is open and the raycast check on backObject
        // succeeds.
        if (InputSystem.GetEscapeDown() && this.isOpen == true && InputSystem.RaycastTarget(backObject))
        {
            // Androidのキャンセル操作
            this.Close();
        }
    }
}
