/*
 * The empty dirty overrides skip every rebuild, leaving a Graphic that only catches raycasts.
 */
using UnityEngine.UI;

/// <summary>
/// 何も描かずにタッチだけを受け取るGraphic
/// </summary>
public class GraphicRayreciever : Graphic
{
	public override void SetLayoutDirty() {}
	public override void SetVerticesDirty() {}
	public override void SetMaterialDirty() {}
}
