/*
 * Controls the shop level-up dialog: Show opens it through an Animator bool, fixes its layout,
 * plays a sound and refreshes its item icon from the shop parser and the saved closet level. Hide
 * closes it and fires the end callback given to Show, at most once per Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopLevelUpDialog : MonoBehaviour
{
    private const string AnimatorParam = "Enable";

    [SerializeField] private Animator animator;
    [SerializeField] private RectTransform layoutRoot;

    private ShopParser parser;
    private Action endCallback;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(Action endCallback)
    {
        this.endCallback = endCallback;
        animator.SetBool(AnimatorParam, true);

        // The parent is activated before the layout rebuild so the rebuild runs on active objects.
        layoutRoot.parent.gameObject.SetActive(true);

        //コンポーネントのサイズを調整
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRoot);
        GetComponent<SoundSe>().Play();
        UpdateUI();
    }

    public void Hide()
    {
        animator.SetBool(AnimatorParam, false);

        if (endCallback != null)
        {
            // The field is cleared before invoking, so a Hide called from inside the callback, or
            // a second Hide, does not run it again.
            Action callback = endCallback;
            endCallback = null;
            callback();
        }
    }

    private void OnExit()
    {
    }

    public void Init(ShopParser parser)
    {
        this.parser = parser;
        UpdateUI();
    }

    /// <summary>
    /// Does nothing but warn until Init has supplied a parser; the search includes inactive
    /// children.
    /// </summary>
    private void UpdateUI()
    {
        if(parser == null)
        {
            Debug.LogWarning("ショップデータが読み込まれていません");
            return;
        }

        LevelUpItem levelUpItem = gameObject.GetComponentInChildren<LevelUpItem>(true);

        if(levelUpItem)
        {
            int closetLevel = SaveSystem.Instance.SaveData.UserData.ClosetLevel;
            levelUpItem.UpdateItemIcon(parser, closetLevel);

        }
    }
}
