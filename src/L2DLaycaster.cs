/*
 * Makes an invisible UI Graphic accept pointer hits only where the ray through the screen point
 * hits the Cubism raycaster under the serialized include filter.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class L2DLaycaster : Graphic, ICanvasRaycastFilter
{
    [SerializeField]
    private HxCubismRaycaster raycaster;

    [SerializeField]
    private string targetIncludeStr;

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // Without a raycaster, every hit is rejected after a warning.
        if (raycaster == null)
        {
            Debug.LogWarning("L2DLaycasterに正しい設定がされていません。");
            return false;
        }
        Ray ray = eventCamera.ScreenPointToRay(screenPoint);
        return raycaster.Raycast(ray, targetIncludeStr, float.PositiveInfinity);
    }

    /// <summary>
    /// These empty overrides stop this graphic from queuing layout, mesh or material rebuilds.
    /// </summary>
    public override void SetLayoutDirty() {}
    public override void SetVerticesDirty() {}
    public override void SetMaterialDirty() {}
}
