/*
 * Builds, per type, a map from field name to FieldInfo for public and non-public instance fields.
 * The maps are kept in one static dictionary that every access locks, so each type is normally
 * reflected only once. Lookup returns the stored entry or builds a new one, and RemoveCache and
 * Clear drop entries so that the next Lookup rebuilds them.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;


namespace MsgPack
{
	public static class ReflectionCache
	{
		static Dictionary<Type, ReflectionCacheEntry> _cache = new Dictionary<Type, ReflectionCacheEntry>();

		public static ReflectionCacheEntry Lookup( Type type )
		{
			ReflectionCacheEntry entry;
			lock (_cache)
			{
				if (_cache.TryGetValue(type, out entry))
				{
					return entry;
				}
			}

			// The entry is built outside the lock, so reflection does not block other lookups; two
			// first-time callers may each build one, and the entry stored later is the one kept.
			entry = new ReflectionCacheEntry(type);

			lock (_cache)
			{
				_cache[type] = entry;
			}
			return entry;
		}

		public static void RemoveCache( Type type )
		{
			lock (_cache)
			{
				_cache.Remove(type);
			}
		}

		public static void Clear()
		{
			lock (_cache)
			{
				_cache.Clear();
			}
		}
	}

	public class ReflectionCacheEntry
	{
		private const BindingFlags FieldBindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField;
		public IDictionary<string, FieldInfo> FieldMap { get; private set; }

		public ReflectionCacheEntry( Type t )
		{
			FieldInfo[] fields = t.GetFields(FieldBindingFlags);
			IDictionary<string, FieldInfo> fieldMap = new Dictionary<string, FieldInfo>(fields.Length);
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo field = fields[i];
				string name = field.Name;
				// A bracketed name is cut down to the text between '<' and '>': "<Id>x" gives p =
				// 3 and the key "Id", while "<>x" has p = 1 and keeps its full name.
				if (name[0] == '<')
				{
					int p = name.IndexOf('>');
					if (p > 1)
					{
						name = name.Substring(1, p - 1);
					}
				}
				// A later field with the same key replaces the earlier one.
				fieldMap[name] = field;
			}
			this.FieldMap = fieldMap;
		}
	}
}
