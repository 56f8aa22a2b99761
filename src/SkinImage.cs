/*
 * Does for sprites what SkinColor does for colors: it sets the Image's overrideSprite from the
 * active skin for the serialized tag on Awake, on inspector edits, and on SkinSystem's refresh.
 */
using ClassTemplate.CustomMonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class SkinImage : SkinComponent
{
    [SerializeField]
    private SkinInfo.Types.Image spriteTag;

    public SkinInfo.Types.Image SpriteTag
    {
        get
        {
            return spriteTag;
        }
    }

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        Refresh();
    }

    private void OnValidate()
    {
        Refresh();
    }

    /// <summary>
    /// リフレッシュする
    /// </summary>
    public override void Refresh()
    {
        if (!image)
        {
            image = GetComponent<Image>();
        }
        // overrideSprite takes precedence without replacing the assigned sprite, so a tag missing
        // from the skin yields null and the Image shows its own sprite again.
        image.overrideSprite = SkinSystem.Instance.GetSprite(spriteTag);
    }

    /// <summary>
    /// 画像を変更する
    /// </summary>
    public void Change(SkinInfo.Types.Image spriteTag)
    {
        if (this.spriteTag != spriteTag)
        {
            this.spriteTag = spriteTag;
            Refresh();
        }
    }
}
