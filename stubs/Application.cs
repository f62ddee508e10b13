// Stand-in for Unity's Application, PlayerPrefs, JsonUtility, Debug and inspector attributes (host engine); not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The folder the host set in UnityHost.DataPath (created when asked for).</summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(UnityHost.DataPath);
				return UnityHost.DataPath;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only prints "Quit" and returns, so the program goes on running; Unity's player closes
		/// the application.
		/// </summary>
		public static void Quit() { Console.WriteLine("Quit"); }

		/// <summary>
		/// Only prints the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	/// <summary>Preferences kept in persistentDataPath/playerprefs.txt, one "key=type:value" a line; Save writes the file.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Only int and float values are kept and read back here; Unity's PlayerPrefs also stores
		/// strings.
		/// </summary>
		internal static string loadedPath;
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(UnityHost.DataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (loadedPath == UnityHost.DataPath) return values;
				loadedPath = UnityHost.DataPath;
				values.Clear();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.LastIndexOf('=');
						if (eq < 0 || line.Length < eq + 3) continue;
						string key = line.Substring(0, eq), value = line.Substring(eq + 3);
						if (line[eq + 1] == 'i') values[key] = int.Parse(value, CultureInfo.InvariantCulture);
						else if (line[eq + 1] == 'f') values[key] = float.Parse(value, CultureInfo.InvariantCulture);
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "i" : "f";
				text.Append(pair.Key).Append('=').Append(type).Append(':')
					.Append(((IFormattable)pair.Value).ToString(null, CultureInfo.InvariantCulture)).Append('\n');
			}
			Directory.CreateDirectory(UnityHost.DataPath);
			File.WriteAllText(FilePath, text.ToString());
		}
	}

	/// <summary>JSON of the public and [SerializeField] fields (Vector3 as {"x":..,"y":..,"z":..}) through System.Text.Json.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
		};

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			info.Properties.Clear();
			for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!UnityHost.IsSerializedField(f)) continue;
					JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = o => f.GetValue(o);
					p.Set = (o, v) => f.SetValue(o, v);
					info.Properties.Add(p);
				}
		}

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

		/// <summary>
		/// Malformed JSON throws System.Text.Json's JsonException here, where Unity's FromJson
		/// throws ArgumentException.
		/// </summary>
		public static T FromJson<T>(string json) { return (T)JsonSerializer.Deserialize(json, typeof(T), options); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

		/// <summary>Drawing in the scene view is rendering: nothing to do here.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : Attribute { }
}
