// Stand-in for UnityEngine (not served by any registry): the Unity 4 component shortcut properties the game reads.
namespace UnityEngine
{
	public partial class Component
	{
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Collider collider => GetComponent<Collider>();
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Camera camera => GetComponent<Camera>();
	}

	public partial class GameObject
	{
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
	}
}
