// Stands in for the Unity engine's physics: bodies and colliders keep their values; nothing is simulated.
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
	}
	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}
	/// <summary>
	/// Velocity, gravity and mass are only stored in this stub; no body ever moves, while Unity
	/// integrates them every physics step.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
	}
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
	}
	public class PhysicsMaterial2D : Object { }
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		// the point in the collider's own space
		protected Vector2 Local(Vector2 p) => transform.InverseTransformPoint(p);
		/// <summary>
		/// In this stub a 2D collider of any shape other than a box or circle never contains a
		/// point, while Unity tests the collider's real shape.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point) => false;
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public override bool OverlapPoint(Vector2 p) { Vector2 l = Local(p) - center; return enabled && Mathf.Abs(l.x) <= size.x / 2f && Mathf.Abs(l.y) <= size.y / 2f; }
	}
	public class CircleCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override bool OverlapPoint(Vector2 p) => enabled && (Local(p) - center).magnitude <= radius;
	}
}
