// Stand-in for the Live2D Cubism SDK core (Live2D.Cubism.Core): a model keeps its parameters, parts and drawables by id,
// each a child object named after its id, as in the SDK ("Parameters", "Parts", "Drawables"); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Live2D.Cubism.Core
{
	public class CubismModel : MonoBehaviour
	{
		public CubismParameter[] Parameters { get { return Entries<CubismParameter>("Parameters"); } }
		public CubismPart[] Parts { get { return Entries<CubismPart>("Parts"); } }
		public CubismDrawable[] Drawables { get { return Entries<CubismDrawable>("Drawables"); } }

		/// <summary>Adds a parameter, as the model file would have it.</summary>
		public CubismParameter AddParameter(string id, float minimumValue, float maximumValue, float value)
		{
			var p = Entry<CubismParameter>("Parameters", id);
			p.MinimumValue = minimumValue; p.MaximumValue = maximumValue; p.Value = value;
			return p;
		}

		T[] Entries<T>(string group)
		{
			var list = new List<T>();
			var g = transform.Find(group);
			if (g == null) return list.ToArray();
			foreach (Transform child in g)
			{
				list.AddRange(child.GetComponents<T>());
			}
			return list.ToArray();
		}

		T Entry<T>(string group, string id) where T : Component
		{
			var g = transform.Find(group);
			if (g == null)
			{
				g = new GameObject(group).transform;
				g.SetParent(transform, false);
			}
			var go = new GameObject(id);
			go.transform.SetParent(g, false);
			return go.AddComponent<T>();
		}
	}

	public class CubismParameter : MonoBehaviour
	{
		public string Id { get { return name; } }
		public float MinimumValue { get; internal set; }
		public float MaximumValue { get; internal set; }
		public float Value;
	}

	public class CubismPart : MonoBehaviour
	{
		public float Opacity = 1f;
	}

	public class CubismDrawable : MonoBehaviour
	{
		public Vector3[] VertexPositions { get; } = new Vector3[0];
	}
}
