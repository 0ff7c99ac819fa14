// Stand-in for UnityEngine (not served by any registry): attributes and enums the scripts name.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	// AddComponent first adds the listed component types when the object lacks them.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	// Marks a static parameterless method returning an Object as the builder of the asset Resources.Load(path) gives.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ResourcePath : Attribute
	{
		public readonly string path;
		public ResourcePath(string path) { this.path = path; }
	}

	public enum KeyCode { Escape = 27, Space = 32 }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }

	// Only the names the game maps to a language code (it reads them through ToString), and English.
	public enum SystemLanguage
	{
		Arabic, Chinese, Czech, Dutch, English, French, German, Hebrew, Italian, Japanese, Korean, Lithuanian, Polish,
		Portuguese, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Turkish, Ukrainian, ChineseSimplified, ChineseTraditional
	}
}
