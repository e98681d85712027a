// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string _name = "";
		internal bool _destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }

		internal virtual string GetName() { return _name; }

		internal virtual void SetName(string value) { _name = value; }

		internal static bool Alive(Object o) { return (object)o != null && !o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && _destroyed); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go != null) go._persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine._objects.ToArray()) {
				if (go._destroyed || go._asset || !go.activeInHierarchy) continue;
				foreach (var c in go._components) {
					if (type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _active = true;
		internal bool _asset;
		internal bool _persistent;
		int _layer;
		string _tag = "Untagged";

		GameObject(bool bare) { Engine._objects.Add(this); }

		public GameObject(string name) : this(true)
		{
			_name = name;
			_transform = new Transform();
			Attach(_transform);
		}

		internal static GameObject CreateBare(string name)
		{
			var go = new GameObject(true);
			go._name = name;
			return go;
		}

		public Transform transform { get { return _transform; } }

		public bool activeSelf { get { return _active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; (object)t != null; t = t._parent) {
					if (!t._gameObject._active) return false;
				}
				return true;
			}
		}

		public int layer { get { return _layer; } set { _layer = value; } }

		public string tag { get { return _tag; } set { _tag = value; } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			// Activation here only sends Awake to behaviours not yet woken; Unity also sends
			// OnEnable on activation and OnDisable on deactivation, and this stub never sends
			// either.
			if (value && !_asset && Engine.Immediate && activeInHierarchy) Engine.WakeTree(this);
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			var mb = c as MonoBehaviour;
			if ((object)mb != null) Engine._behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return _transform;
			if (componentType == typeof(RectTransform)) {
				if (_transform is RectTransform) return _transform;
				var rt = new RectTransform();
				rt.CopyFrom(_transform);
				_transform.ReplaceWith(rt);
				_components[_components.IndexOf(_transform)] = rt;
				rt._gameObject = this;
				_transform._destroyed = true;
				_transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			var mb = c as MonoBehaviour;
			if ((object)mb != null && !_asset && Engine.Immediate && activeInHierarchy) Engine.WakeComponent(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in _components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in _components) {
				if (c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (var c in go._components) {
				if (c is T) list.Add((T)(object)c);
			}
			foreach (var child in go._transform._children) Collect(child._gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (var c in _components.ToArray()) {
				if (!(c is MonoBehaviour) || c._destroyed) continue;
				// A message that no component handles passes silently here, where Unity's default
				// SendMessage logs an error for the missing receiver.
				if (Engine.FindMethod(c.GetType(), methodName, 1) != null) Engine.Call(c, methodName, new object[] { value });
				else Engine.Call(c, methodName);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject._transform; } }

		internal override string GetName() { return _gameObject.name; }

		internal override void SetName(string value) { _gameObject.name = value; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		/// <summary>
		/// Setting enabled only flips the flag here; Unity also sends OnEnable or OnDisable when
		/// the value changes on an active object.
		/// </summary>
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		/// <summary>
		/// The new instance gets no Awake or OnEnable here, unlike Unity's CreateInstance, which
		/// sends both.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
