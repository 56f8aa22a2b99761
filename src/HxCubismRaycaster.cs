/*
 * Hit-tests a ray against the loaded model's drawables whose names contain a given string. The
 * test uses each drawable's 2D vertex bounding box and returns true for the first box that holds
 * the ray origin, measured from that drawable's position.
 */
using UnityEngine;

/// <summary>
/// Live2Dモデルの描画物へのレイキャスト.
/// 名前に指定の文字を含む描画物の頂点の範囲にレイが当たるか判定します
/// </summary>
public class HxCubismRaycaster : MonoBehaviour
{
	[SerializeField]
	private CharacterLoader loader;

	public bool Raycast(Ray ray, string includeName, float maxDistance)
	{
		if (loader.Model == null)
		{
			return false;
		}
		foreach (var drawable in loader.Model.Drawables)
		{
			var vertices = drawable.VertexPositions;
			if (!drawable.name.Contains(includeName) || vertices.Length == 0)
			{
				continue;
			}
			// Bounds start at the first vertex, and z is dropped, so each box is flat in x and y.
			Vector3 min = vertices[0], max = vertices[0];
			foreach (var v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y));
			}
			Vector3 local = ray.origin - drawable.transform.position;
			if (local.x >= min.x && local.x <= max.x && local.y >= min.y && local.y <= max.y)
			{
				return true;
			}
		}
		return false;
	}
}
