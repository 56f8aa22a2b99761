/*
 * Copies parameter values and part opacities from an override Cubism model onto this object's own
 * model each LateUpdate, pairing them by matching name. SetOverride rebuilds the paired lists,
 * with entries from the override model as sources and entries from the own model as targets, and
 * then applies them once. When the override model has a drawable named "FACE_BASE", SetOverride
 * also gives each mask junction that has no masks a mask drawn from that drawable's renderer.
 * ChangeDraw retextures and recolors the own model's drawables and does not touch the override
 * pairing.
 */
using System.Collections.Generic;
using UnityEngine;
using Live2D.Cubism.Core;
using Live2D.Cubism.Rendering;
using Live2D.Cubism.Rendering.Masking;
using Live2D.Cubism.Framework.Physics;

public class L2DSubLinker : MonoBehaviour
{
    public CubismPhysicsController Physics { get { return physics; } }

    [SerializeField]
    private CubismModel model;

    [SerializeField]
    private CubismPhysicsController physics;

    /// <summary>
    /// Null means nothing is copied, because SetOverride then leaves all four lists empty.
    /// </summary>
    CubismModel overrideModel;

    /// <summary>
    /// These are parallel lists: srcParam[i] is copied into dstParam[i], and srcParts[i] into
    /// dstParts[i]. SetOverride only adds in pairs, so each pair of lists has the same length.
    /// </summary>
    List<CubismParameter> srcParam = new List<CubismParameter>();
    List<CubismParameter> dstParam = new List<CubismParameter>();

    List<CubismPart> srcParts = new List<CubismPart>();
    List<CubismPart> dstParts = new List<CubismPart>();


    public void SetOverride(CubismModel overrideModel)
    {
        this.overrideModel = overrideModel;

        CubismMaskController maskContoroler = GetComponent<CubismMaskController>();
        if (maskContoroler != null)
        {
            // TryRevive may rebuild the junctions, so the null check is repeated before they are
            // used.
            if (maskContoroler.Junctions == null) { maskContoroler.TryRevive(); }
            if (maskContoroler.Junctions != null && overrideModel != null)
            {
                CubismDrawable faceDrawable = System.Array.Find(overrideModel.Drawables, (v) => v.name == "FACE_BASE");
                CubismRenderer faceRenderer = faceDrawable != null ? faceDrawable.GetComponent<CubismRenderer>() : null;
                var overriedMasks = faceRenderer != null ? new CubismMaskRenderer[] { new CubismMaskRenderer().SetMainRenderer(faceRenderer) } : null;
                if (overriedMasks != null)
                {
                    foreach (var junction in maskContoroler.Junctions)
                    {
                        // Only junctions without any masks get the face mask, and masks they
                        // already have are kept.
                        if (junction.Masks.Length <= 0) { junction.SetMasks(overriedMasks); }
                    }
                }
            }
        }

        // Clearing first means that a repeated call, or a call with null, leaves no pairs from a
        // previous override.
        srcParam.Clear();
        dstParam.Clear();
        srcParts.Clear();
        dstParts.Clear();
        if (overrideModel != null)
        {
            for (int i = 0; i < overrideModel.Parameters.Length; i++)
            {
                // A linear name search runs for each override parameter, so the cost grows with
                // the product of both counts. Array.Find takes the first match if names repeat,
                // and parameters with no same-named counterpart are skipped.
                CubismParameter overParam = System.Array.Find(model.Parameters, (v) => v.name == overrideModel.Parameters[i].name);
                if (overParam != null)
                {
                    srcParam.Add(overrideModel.Parameters[i]);
                    dstParam.Add(overParam);
                }
            }
            for (int i = 0; i < overrideModel.Parts.Length; i++)
            {
                CubismPart overPart = System.Array.Find(model.Parts, (v) => v.name == overrideModel.Parts[i].name);
                if (overPart != null)
                {
                    srcParts.Add(overrideModel.Parts[i]);
                    dstParts.Add(overPart);
                }
            }
        }
        // Applies the copy at once, so the own model matches in this frame and does not wait for
        // the next LateUpdate.
        LateUpdate();
    }

    public void ChangeDraw(Texture2D tex, Color color)
    {
        CubismDrawable[] drawables = model.Drawables;
        foreach ( CubismDrawable drawable in drawables)
        {
            var renderer = drawable.GetComponent<CubismRenderer>();
            // The renderer is initialized before its texture and color are set.
            renderer.TryInitialize();
            // A null texture keeps the current one.
            if (tex != null) { renderer.MainTexture = tex; }
            // A renderer whose name ends in "_" keeps its color. For example, "hair_" has
            // lastIndex equal to Length-1 and is skipped, while "hair_01" and "hair" are
            // recolored.
            int lastIndex = renderer.name.LastIndexOf("_");
            if (lastIndex < 0 || lastIndex != renderer.name.Length - 1) { renderer.Color = color ; }
        }
    }

    void LateUpdate()
    {
        // Runs in Unity's LateUpdate and copies each source value onto its paired target.
        for (int i = 0, cnt = dstParam.Count; i < cnt; i++)
        {
            dstParam[i].Value = srcParam[i].Value;
        }
        for (int i = 0, cnt = dstParts.Count; i < cnt; i++)
        {
            dstParts[i].Opacity = srcParts[i].Opacity;
        }
    }
}
