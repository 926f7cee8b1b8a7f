// Stand-in for UnityEngine (Unity engine): Resources (files under the host's Resources folder), TextAsset, JsonUtility, inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		string _text;
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return _text ?? (_text = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true).ReadToEnd()); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, List<string>> index;
		static readonly string[] textExt = { ".txt", ".yaml", ".yml", ".bytes", ".csv", ".json", ".xml" }, imageExt = { ".png", ".jpg", ".jpeg" };

		internal static void Reset() { registered.Clear(); cache.Clear(); index = null; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Only text files (as TextAsset) and png or jpg images (as Sprite or Texture2D) load;
		/// other asset types such as prefabs or audio come back null, unlike Unity's
		/// Resources.Load.
		/// </summary>
		static Object Load(string path, Type systemTypeInstance)
		{
			Object r;
			if (registered.TryGetValue(path, out r) && r != null && systemTypeInstance.IsInstanceOfType(r)) return r;
			string key = path.Replace('\\', '/').ToLowerInvariant();
			string ck = key + "|" + systemTypeInstance.Name;
			if (cache.TryGetValue(ck, out r) && r != null) return r;
			List<string> files;
			if (!Index().TryGetValue(key, out files)) return null;
			r = null;
			foreach (string f in files) {
				string ext = Path.GetExtension(f).ToLowerInvariant();
				if (Array.IndexOf(textExt, ext) >= 0 && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) r = new TextAsset(File.ReadAllBytes(f));
				else if (Array.IndexOf(imageExt, ext) >= 0 && systemTypeInstance == typeof(Sprite)) r = Sprite.FromTexture(Texture2D.LoadFromFile(f));
				else if (Array.IndexOf(imageExt, ext) >= 0 && systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) r = Texture2D.LoadFromFile(f);
				if ((object)r == null) continue;
				r.name = Path.GetFileNameWithoutExtension(f);
				break;
			}
			if ((object)r != null) cache[ck] = r;
			return r;
		}

		// Relative path without extension, lower case -> files.
		static Dictionary<string, List<string>> Index()
		{
			if (index != null) return index;
			index = new Dictionary<string, List<string>>();
			string root = EngineHost.resourcesPath;
			if (!Directory.Exists(root)) return index;
			foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)) {
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
				string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
				List<string> l;
				if (!index.TryGetValue(key, out l)) index[key] = l = new List<string>();
				l.Add(f);
			}
			return index;
		}
	}

	// Public fields only, as Unity's JsonUtility (properties are left out).
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver {
				Modifiers = { ti => {
					if (ti.Kind != JsonTypeInfoKind.Object) return;
					for (int i = ti.Properties.Count - 1; i >= 0; i--)
						if (ti.Properties[i].AttributeProvider is PropertyInfo) ti.Properties.RemoveAt(i);
				} }
			}
		};
		/// <summary>
		/// Unlike Unity's JsonUtility, private fields marked SerializeField are neither written nor
		/// read here, and dictionaries are handled rather than skipped.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute { internal readonly Type[] types; public RequireComponent(params Type[] types) { this.types = types; } }
}
