// Stands in for the Unity engine's script attributes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	/// <summary>
	/// The menu name is dropped here, while Unity's ContextMenu keeps it as menuItem.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	// marks the C# class standing in for an Android Java class (see AndroidJavaClass)
	[AttributeUsage(AttributeTargets.Class)] public sealed class JavaStandIn : Attribute
	{
		public readonly string className;
		public JavaStandIn(string className) { this.className = className; }
	}
}
