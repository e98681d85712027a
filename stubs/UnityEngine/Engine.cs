// Stand-in for Unity's player loop: the world of objects, the frame, waking, destroys and scene loads, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		internal static string _pendingScene;
		internal static string _sceneName = "";
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Object> _pendingDestroys = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
		static Touch[] _nextTouches = new Touch[0];
		static int _buildDepth;
		static int _waking;
		static bool _inFrame;
		static bool _endOfFrame;
		static int _frame;
		static float _fixedTime;

		// Outside a build, objects wake at once (as in Unity), except before the first frame, where they wait for it.
		internal static bool Immediate { get { return _buildDepth == 0 && (_inFrame || _waking > 0 || _frame > 0); } }

		internal static int Fps { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30; } }

		public static IEnumerable<GameObject> Objects
		{
			get
			{
				foreach (var go in _objects.ToArray()) {
					if (!go._destroyed && !go._asset) yield return go;
				}
			}
		}

		public static void Reset()
		{
			foreach (var go in _objects) {
				go._destroyed = true;
				foreach (var c in go._components) c._destroyed = true;
			}
			_objects.Clear();
			_behaviours.Clear();
			_builders.Clear();
			_coroutines.Clear();
			_pendingDestroys.Clear();
			_pendingScene = null;
			_sceneName = "";
			_nextTouches = new Touch[0];
			Input._touches = new Touch[0];
			Input.multiTouchEnabled = true;
			_buildDepth = 0;
			_waking = 0;
			_inFrame = false;
			_endOfFrame = false;
			_frame = 0;
			_fixedTime = 0f;
			Time._deltaTime = 0f;
			Time._unscaledDeltaTime = 0f;
			Time._timeSinceLevelLoad = 0f;
			Time._timeScale = 1f;
			Application.targetFrameRate = 30;
			LayerMask.Reset();
			PlayerPrefs.Clear();
		}

		public static void Frame()
		{
			if (_inFrame) throw new InvalidOperationException("Engine.Frame is not reentrant");
			_inFrame = true;
			_frame++;
			try {
				float step = 1f / Fps;
				Time._unscaledDeltaTime = step;
				Time._deltaTime = step * Time._timeScale;
				Time._timeSinceLevelLoad += Time._deltaTime;
				Input._touches = _nextTouches;
				WakeAll();
				foreach (var mb in _behaviours.ToArray()) {
					if (mb._awoken && !mb._started && Runs(mb)) {
						mb._started = true;
						Call(mb, "Start");
					}
				}
				_fixedTime += Time._deltaTime;
				for (int n = 0; _fixedTime >= step * 0.999f && n < 8; n++) {
					_fixedTime -= step;
					CallAll("FixedUpdate");
				}
				CallAll("Update");
				RunCoroutines(false);
				CallAll("LateUpdate");
				_endOfFrame = true;
				RunCoroutines(true);
				_endOfFrame = false;
				while (_pendingDestroys.Count > 0) {
					var list = _pendingDestroys.ToArray();
					_pendingDestroys.Clear();
					foreach (var o in list) DestroyNow(o);
				}
				LoadPendingScene();
			}
			finally {
				_inFrame = false;
				_endOfFrame = false;
			}
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds * Fps));
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Build(Action build)
		{
			_buildDepth++;
			try {
				build();
			}
			finally {
				_buildDepth--;
			}
			if (_buildDepth == 0) WakeAll();
		}

		public static void MarkAsset(GameObject go)
		{
			go._asset = true;
			foreach (var c in go._transform._children) MarkAsset(c._gameObject);
		}

		public static void SetTouches(params Touch[] touches)
		{
			_nextTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (var mb in _behaviours.ToArray()) {
				if (mb._awoken && !mb._destroyed && !mb._gameObject._asset && mb._gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", new object[] { paused });
			}
		}

		public static void DefineLayer(int index, string name) { LayerMask.Define(index, name); }

		public static void SetPersistentDataPath(string path)
		{
			Directory.CreateDirectory(path);
			Application.persistentDataPath = path;
			PlayerPrefs.Load();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb._destroyed && mb._enabled && !mb._gameObject._asset && mb._gameObject.activeInHierarchy;
		}

		static void CallAll(string method)
		{
			foreach (var mb in _behaviours.ToArray()) {
				if (mb._started && Runs(mb)) Call(mb, method);
			}
		}

		internal static void WakeAll()
		{
			_waking++;
			try {
				foreach (var go in _objects.ToArray()) {
					if (!go._destroyed && !go._asset && go.activeInHierarchy) WakeObject(go);
				}
			}
			finally {
				_waking--;
			}
		}

		internal static void WakeTree(GameObject go)
		{
			_waking++;
			try {
				WakeTree_(go);
			}
			finally {
				_waking--;
			}
		}

		static void WakeTree_(GameObject go)
		{
			if (go._destroyed || go._asset || !go.activeInHierarchy) return;
			WakeObject(go);
			foreach (var c in go._transform._children.ToArray()) WakeTree_(c._gameObject);
		}

		static void WakeObject(GameObject go)
		{
			foreach (var c in go._components.ToArray()) {
				var mb = c as MonoBehaviour;
				if ((object)mb == null || mb._awoken || mb._destroyed || go._destroyed || !go.activeInHierarchy) continue;
				mb._awoken = true;
				// Awake is never followed by OnEnable in this stub, whereas Unity sends OnEnable
				// to each enabled behaviour as it activates.
				Call(mb, "Awake");
			}
		}

		internal static void WakeComponent(MonoBehaviour mb)
		{
			_waking++;
			try {
				mb._awoken = true;
				Call(mb, "Awake");
			}
			finally {
				_waking--;
			}
		}

		// The method that Unity would call: the most derived one of that name, private ones included.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
				}
			}
			_methods[key] = found;
			return found;
		}

		internal static void Call(Object target, string name, object[] args = null)
		{
			var m = FindMethod(target.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return;
			try {
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner._gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine();
			co._owner = owner;
			co._stack.Push(routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (co._stack.Count > 0) {
				var top = co._stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					Debug.LogError(e.ToString());
					break;
				}
				if (!more) {
					co._stack.Pop();
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator) {
					co._stack.Push((IEnumerator)y);
					continue;
				}
				co._wait = y;
				co._readyFrame = _frame + 1;
				if (y is WaitForEndOfFrame && _inFrame && !_endOfFrame) co._readyFrame = _frame;
				return;
			}
			co._done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in _coroutines.ToArray()) {
				if (co._done) continue;
				var mb = co._owner;
				if (mb._destroyed || !mb._gameObject.activeInHierarchy) { co._done = true; continue; }
				if (endOfFrame != (co._wait is WaitForEndOfFrame) || co._readyFrame > _frame) continue;
				if (co._wait is Coroutine && !((Coroutine)co._wait)._done) continue;
				Step(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		internal static void Destroy(Object obj)
		{
			if (!Object.Alive(obj)) return;
			_pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			var go = obj as GameObject;
			if ((object)go != null) {
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (var g in all) {
					foreach (var c in g._components.ToArray()) {
						var mb = c as MonoBehaviour;
						if ((object)mb != null && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
					}
				}
				if (go._destroyed) return;
				var p = go._transform._parent;
				if ((object)p != null) p.RemoveChild(go._transform);
				go._transform._parent = null;
				foreach (var g in all) {
					g._destroyed = true;
					foreach (var c in g._components) c._destroyed = true;
				}
				_objects.RemoveAll(g => g._destroyed);
				_behaviours.RemoveAll(b => b._destroyed);
				return;
			}
			if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			var comp = obj as Component;
			if ((object)comp != null) {
				var mb = comp as MonoBehaviour;
				if ((object)mb != null && mb._awoken) Call(mb, "OnDestroy");
				comp._destroyed = true;
				comp._gameObject._components.RemoveAll(c => ReferenceEquals(c, comp));
				_behaviours.RemoveAll(b => b._destroyed);
				return;
			}
			obj._destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var c in go._transform._children) Collect(c._gameObject, list);
		}

		static void LoadPendingScene()
		{
			if (_pendingScene == null) return;
			var name = _pendingScene;
			_pendingScene = null;
			Action build;
			if (!_builders.TryGetValue(name, out build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (var go in _objects.ToArray()) {
				if (!go._destroyed && !go._asset && !go._persistent && (object)go._transform._parent == null) DestroyNow(go);
			}
			Time._timeSinceLevelLoad = 0f;
			_sceneName = name;
			Build(build);
		}
	}
}
