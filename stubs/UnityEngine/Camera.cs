// Stand-in for UnityEngine.Camera and Ray: nothing is drawn, and screen and world are the same plane (x and y kept).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		/// <summary>The live, enabled camera tagged "MainCamera"; a scene file would have had one, so one is made
		/// in the active scene when there is none at all. A main camera that the app disabled gives null, as in Unity.</summary>
		public static Camera main
		{
			get
			{
				bool any = false;
				foreach (var cam in Player.LiveObjects<Camera>(false))
				{
					if (!cam.CompareTag("MainCamera")) continue;
					if (cam.enabled) return cam;
					any = true;
				}
				if (any) return null;
				var go = new GameObject("Main Camera") { tag = "MainCamera" };
				return go.AddComponent<Camera>();
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}
}
