// Stand-in for Unity's object cloning (Object.Instantiate): new instances, serialized fields copied, inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Assembly Stubs = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var go = original as GameObject;
			if ((object)go == null && original is Component) go = ((Component)original).gameObject;
			if ((object)go == null) {
				var copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var sources = new List<GameObject>();
			Collect(go, sources);
			var pairs = new List<KeyValuePair<Component, Component>>();
			foreach (var s in sources) {
				var d = GameObject.CreateBare(s._name);
				d.layer = s.layer;
				d.tag = s.tag;
				d._active = s._active;
				map[s] = d;
				foreach (var sc in s._components) {
					var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
					d.Attach(dc);
					map[sc] = dc;
					if (sc is Transform) {
						var st = (Transform)sc;
						var dt = (Transform)dc;
						d._transform = dt;
						dt.CopyFrom(st);
						if (!ReferenceEquals(s, go)) {
							var p = (Transform)map[st._parent];
							dt._parent = p;
							p._children.Add(dt);
						}
					}
					else {
						pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
					}
				}
			}
			foreach (var pair in pairs) {
				if (pair.Key is Behaviour) ((Behaviour)pair.Value)._enabled = ((Behaviour)pair.Key)._enabled;
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			var root = (GameObject)map[go];
			root._name = go._name + "(Clone)";
			if ((object)parent != null) {
				root._transform._parent = parent;
				parent._children.Add(root._transform);
			}
			// Before the first frame, or inside Engine.Build, the clone's Awake calls wait for
			// later here, whereas Unity runs them during Instantiate itself.
			if (Engine.Immediate && root.activeInHierarchy) Engine.WakeTree(root);
			return (Object)map[original];
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var c in go._transform._children) Collect(c._gameObject, list);
		}

		static bool IsCore(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
		}

		static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// The stand-ins' own types keep all their fields; the game's types their serialized ones, as Unity's serializer does.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (var t = src.GetType(); t != null && !IsCore(t); t = t.BaseType) {
				bool stub = t.Assembly == Stubs;
				foreach (var f in t.GetFields(Fields)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			var d = v as Delegate;
			if (d != null) {
				if (d.Target != null && map.TryGetValue(d.Target, out mapped)) return Delegate.CreateDelegate(t, mapped, d.Method);
				return d;
			}
			if (depth > 10) return null;
			if (t.IsArray && t.GetArrayRank() == 1) {
				var a = (Array)v;
				var e = t.GetElementType();
				if (e.IsValueType || e == typeof(string)) return a.Clone();
				var r = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (t.Assembly == Stubs || Plain(t)) {
				var r = New(t);
				CopyFields(v, r, map, depth + 1);
				return r;
			}
			return v;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Plain(t);
		}

		static bool Element(Type e)
		{
			return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
		}

		static bool Plain(Type t)
		{
			if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == Stubs) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}
