/*
 * Toggles an overlay image and the animator's "Enable" flag together. Awake hides the image so it
 * stays hidden until Enable is called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ロード時のUI
/// </summary> 
public class ClosetLoadUI : MonoBehaviour
{
    [SerializeField, Rename("アニメーター")]
    private Animator animator;

    [SerializeField, Rename("オーバー画像")]
    private Image overImage;

    private void Awake()
    {
        overImage.enabled = false;
    }

    /// <summary>
    /// 表示有効
    /// </summary>
    public void Enable()
    {
        overImage.enabled = true;
        animator.SetBool("Enable", true);
    }

    /// <summary>
    /// 表示無効
    /// </summary>
    public void Disable()
    {
        overImage.enabled = false;
        animator.SetBool("Enable", false);
    }
}
