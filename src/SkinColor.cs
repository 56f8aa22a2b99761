/*
 * Keeps the sibling Graphic's color in step with the active skin by looking up its serialized
 * color tag through SkinSystem on Awake, on inspector edits, and when SkinSystem refreshes every
 * SkinComponent after a skin change.
 */
using ClassTemplate.CustomMonoBehaviour;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class SkinColor : SkinComponent
{
    [SerializeField]
    private SkinInfo.Types.Color colorTag;

    public SkinInfo.Types.Color ColorTag
    {
        get
        {
            return colorTag;
        }
    }

    private Graphic graphic;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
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
        // OnValidate can run before Awake, so the Graphic is fetched lazily here.
        if (!graphic)
        {
            graphic = GetComponent<Graphic>();
        }
        graphic.color = SkinSystem.Instance.GetColor(colorTag);
    }

    public void Change(SkinInfo.Types.Color colorTag)
    {
        if (this.colorTag != colorTag)
        {
            this.colorTag = colorTag;
            Refresh();
        }
    }
}
