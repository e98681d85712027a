// Stand-in for Unity's UnityEngine.JsonUtility: FromJsonOverwrite fills an object's serialized fields from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Serialized fields: public or [SerializeField], not static, not [NonSerialized]. Fields the JSON does not
		// name keep their values; nested [Serializable] values, arrays and List<> are filled the same way.
		// References to engine objects are left as they are.
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			// Malformed JSON makes JsonDocument.Parse throw System.Text.Json's JsonException,
			// where Unity's JsonUtility throws ArgumentException.
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must be an object");
				Fill(objectToOverwrite, doc.RootElement);
			}
		}

		static void Fill(object target, JsonElement json)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					JsonElement e;
					if (!json.TryGetProperty(f.Name, out e)) continue;
					object value;
					if (Read(f.FieldType, e, f.GetValue(target), out value)) f.SetValue(target, value);
				}
			}
		}

		static bool Read(Type type, JsonElement e, object existing, out object value)
		{
			value = null;
			switch (e.ValueKind)
			{
				case JsonValueKind.String:
					if (type == typeof(string)) { value = e.GetString(); return true; }
					if (type.IsEnum) { value = Enum.Parse(type, e.GetString()); return true; }
					return false;
				case JsonValueKind.True:
				case JsonValueKind.False:
					if (type != typeof(bool)) return false;
					value = e.GetBoolean();
					return true;
				case JsonValueKind.Number:
					if (type.IsEnum) { value = Enum.ToObject(type, e.GetInt64()); return true; }
					if (type == typeof(float) || type == typeof(double)) { value = Convert.ChangeType(e.GetDouble(), type); return true; }
					if (!type.IsPrimitive || type == typeof(bool) || type == typeof(char)) return false;
					long n;
					value = Convert.ChangeType(e.TryGetInt64(out n) ? n : (long)e.GetDouble(), type);
					return true;
				case JsonValueKind.Array:
					Type element = type.IsArray ? type.GetElementType()
						: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
					if (element == null) return false;
					var items = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						object v;
						items.Add(Read(element, item, null, out v) ? v : Default(element));
					}
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, items.Count);
						for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
						value = array;
					}
					else
					{
						var list = (IList)Activator.CreateInstance(type);
						foreach (object item in items) list.Add(item);
						value = list;
					}
					return true;
				case JsonValueKind.Object:
					if (typeof(Object).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false)) return false;
					value = existing ?? Activator.CreateInstance(type, true);
					Fill(value, e);
					return true;
				default:
					return false;
			}
		}

		static object Default(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)) return Activator.CreateInstance(type, true);
			return type == typeof(string) ? "" : null;
		}
	}
}
