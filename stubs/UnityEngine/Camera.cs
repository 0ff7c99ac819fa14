// Stand-in for UnityEngine (not served by any registry): an orthographic camera with one fixed screen-to-world mapping.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float pixelWidth => Screen.width;
		public float pixelHeight => Screen.height;

		// No object is tagged here, so the first enabled camera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.LiveComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}

		// Screen (0,0) is bottom-left; the screen centre maps to the camera's x,y; Screen.height spans 2 * orthographicSize.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = 2f * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), new Vector3(0f, 0f, 1f));
	}
}
