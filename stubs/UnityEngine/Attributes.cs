// Stand-in for the Unity engine's script attributes (SerializeField, RequireComponent).
using System;

namespace UnityEngine {
	/// <summary>A non-public field that Instantiate copies and prefab JSON may set.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>AddComponent adds the named component types first when missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
