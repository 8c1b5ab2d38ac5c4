// Stand-in for the Unity engine's player loop and the services around it: Host (the part the
// engine plays: scenes, frames, the player's input and screen), Time, Application, Input,
// Screen, PlayerPrefs (in memory), Resources, Debug, SystemInfo and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The engine's side of a run: it builds the scenes the host registers, runs frames over the
	/// live objects and takes the player's input. All of it is static, as the engine is one per process.
	/// </summary>
	public static class Host {
		internal class Invocation {
			public MonoBehaviour owner; public string method; public float due, rate;
			public Invocation(MonoBehaviour o, string m, float d, float r) { owner = o; method = m; due = d; rate = r; }
		}
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool loading;
		static int? pendingLevel;
		static AsyncOperation pendingOp;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The builders of the scenes by build index.</summary>
		public static Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		/// <summary>The project's script execution order: lower runs first, 0 when not listed.</summary>
		public static Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
		/// <summary>What Resources.Load returns, by path.</summary>
		public static Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		public static List<string> OpenedUrls = new List<string>();
		public static List<string> Errors = new List<string>();
		public static bool QuitRequested;

		/// <summary>Forgets every object, setting, saved value and input: a fresh start of the player.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
			objects.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear();
			Scenes.Clear(); ExecutionOrder.Clear(); Resources.Clear(); OpenedUrls.Clear(); Errors.Clear(); Debug.lines.Clear();
			PlayerPrefs.values.Clear();
			pendingLevel = null; loading = false; QuitRequested = false;
			Application.loadedLevel = 0;
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0; Time.timeScale = 1;
			AudioSettings.dspTime = 0;
			Input.held.Clear(); Input.last.Clear(); Input.axes.Clear(); Input.mousePosition = Vector3.zero;
			// Every reset gives these fixed screen values instead of reading them from a device.
			Screen.width = 640; Screen.height = 1136; Screen.dpi = 326;
			// Random is reseeded with a fixed seed on each reset, so every run draws the same
			// sequence, where Unity seeds it differently each run.
			Random.rng = new System.Random(1);
			Soomla.Store.StoreInventory.Reset();
			Advertisements.Advertisement.result = Advertisements.ShowResult.Finished;
		}

		/// <summary>Loads a scene at once, as the player does with the first one.</summary>
		public static void Load(int level) {
			foreach (GameObject go in objects.ToArray())
				if (go.InScene && go.transform.parent == null && !go.keep) DestroyNow(go);
			Application.loadedLevel = level;
			int first = objects.Count;
			loading = true;
			try { Scenes[level](); } finally { loading = false; }
			foreach (Component c in Ordered(objects.Skip(first).Where(go => go.activeInHierarchy).SelectMany(go => go.components)))
				if (c.gameObject.activeInHierarchy) Wake(c);
		}

		/// <summary>One frame of the player loop, dt seconds long.</summary>
		public static void Frame(float dt = 1 / 60f) {
			Debug.lines.Clear();
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += dt;
			AudioSettings.dspTime += dt;
			for (int n = 0; n < 5 && Starts() > 0; n++) { }
			// FixedUpdate runs exactly once per frame whenever deltaTime is positive, whatever the
			// frame's length. Unity runs it zero or more times at a fixed step.
			if (Time.deltaTime > 0) Each("FixedUpdate");
			Each("Update");
			foreach (Invocation i in invokes.OrderBy(i => i.due).ToArray()) {
				if (i.due > Time.time || !invokes.Contains(i)) continue;
				if (i.rate < 0) invokes.Remove(i); else i.due += i.rate;
				if (i.owner) Guard(() => Call(i.owner, FindMethod(i.owner.GetType(), i.method), null));
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (c.routine.Current is AsyncOperation op && !op.isDone) continue;
				if (!Step(c)) coroutines.Remove(c);
			}
			Each("LateUpdate");
			Each("OnGUI");
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingLevel is int level) {
				pendingLevel = null;
				Guard(() => Load(level));
				pendingOp.isDone = true;
			}
			Input.last = new HashSet<int>(Input.held);
		}

		/// <summary>Runs frames for the given seconds of the host's clock.</summary>
		public static void Run(float seconds, float dt = 1 / 60f) {
			for (float t = 0; t < seconds; t += dt) Frame(dt);
		}

		public static void Pointer(Vector3 position, bool held) {
			Input.mousePosition = position;
			if (held) Input.held.Add(-1); else Input.held.Remove(-1);
		}
		public static void Key(KeyCode key, bool held) {
			if (held) Input.held.Add((int)key); else Input.held.Remove((int)key);
		}
		public static void Axis(string name, float value) => Input.axes[name] = value;
		public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

		/// <summary>A new object kept out of the scene, for Instantiate to copy.</summary>
		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name) { prefab = true };
			return go;
		}

		internal static AsyncOperation LoadLater(int level) {
			pendingLevel = level;
			return pendingOp = new AsyncOperation();
		}

		static int Starts() {
			int n = 0;
			foreach (Behaviour b in Live()) {
				if (b.started || !b.awoken || !b.enabled) continue;
				b.started = true;
				n++;
				Send(b, "Start");
			}
			return n;
		}

		static void Each(string message) {
			foreach (Behaviour b in Live())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Send(b, message);
		}

		static IEnumerable<Behaviour> Live() => Ordered(objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components)).OfType<Behaviour>();

		static Component[] Ordered(IEnumerable<Component> components) =>
			components.OrderBy(c => ExecutionOrder.TryGetValue(c.GetType(), out int order) ? order : 0).ToArray();

		internal static void Wake(Component c) {
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed) Send(b, "OnEnable");
		}

		internal static void Activated(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (!loading) { if (c is Behaviour b && b.awoken && b.enabled) Send(b, "OnEnable"); else Wake(c); }
			foreach (Transform t in go.transform)
				if (t.gameObject.active) Activated(t.gameObject);
		}

		internal static void Deactivated(GameObject go) {
			coroutines.RemoveAll(c => c.owner.gameObject == go);
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && b.awoken && b.enabled) Send(b, "OnDisable");
			foreach (Transform t in go.transform)
				if (t.gameObject.active) Deactivated(t.gameObject);
		}

		/// <summary>Sends an engine message to one script, logging what it throws as the engine does.</summary>
		internal static void Send(Component c, string message) {
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m != null) Guard(() => Call(c, m, null));
		}

		static void Guard(Action a) {
			try { a(); }
			catch (Exception e) {
				Errors.Add(e.ToString());
				Console.WriteLine("[error] " + e);
			}
		}

		internal static MethodInfo FindMethod(Type t, string name) {
			if (methods.TryGetValue((t, name), out MethodInfo found)) return found;
			for (Type k = t; k != null && found == null; k = k.BaseType)
				found = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(t, name)] = found;
		}

		/// <summary>Calls a method with the value, or with its default when none is given.</summary>
		internal static void Call(object target, MethodInfo m, object value) {
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				if (value == null) value = ps[0].HasDefaultValue ? ps[0].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
				else if (!pt.IsInstanceOfType(value) && value is IConvertible) value = Convert.ChangeType(value, pt);
				args[0] = value;
			}
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		internal static bool Step(Coroutine c) {
			bool more = false;
			Guard(() => more = c.routine.MoveNext());
			return more;
		}

		internal static void DestroyNow(Object o) {
			if (!o) return;
			if (o is GameObject go) {
				go.transform.parent?.children.Remove(go.transform);
				MarkDestroyed(go);
			} else if (o is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			objects.RemoveAll(g => g.destroyed);
		}

		static void MarkDestroyed(GameObject go) {
			foreach (Transform t in go.transform) MarkDestroyed(t.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		/// <summary>Copies a whole hierarchy with its components; references inside it point at the copies.</summary>
		internal static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject copy;
			try {
				copy = Clone(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			} finally { loading = wasLoading; }
			if (!loading && copy.activeInHierarchy) Activated(copy);
			return map[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer, active = source.active };
			go.transform.SetParent(parent, false);
			go.transform.CopyPose(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components.Skip(1)) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform) Clone(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			bool engineType = from.GetType().Assembly == typeof(Host).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (t == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (value is Events.UnityEvent) return Activator.CreateInstance(value.GetType());
			if (value is Array a) {
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Other reference values, such as a Dictionary, are shared between the original and
			// the copy. Unity does not serialize a Dictionary, so its copy would keep the field's
			// initial value.
			return value;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static int levelCount => Host.Scenes.Count == 0 ? 0 : Host.Scenes.Keys.Max() + 1;
		public static void LoadLevel(int index) => Host.LoadLater(index);
		public static AsyncOperation LoadLevelAsync(int index) => Host.LoadLater(index);
		/// <summary>
		/// URLs are only recorded in Host.OpenedUrls, never opened.
		/// </summary>
		public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
		/// <summary>
		/// Only records the request and sends OnApplicationQuit to every object. The loop keeps
		/// running, where Unity's player would close.
		/// </summary>
		public static void Quit() {
			Host.QuitRequested = true;
			foreach (GameObject go in Host.objects.ToArray()) go.SendMessage("OnApplicationQuit");
		}
	}

	public enum KeyCode { Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public static class Input {
		internal static HashSet<int> held = new HashSet<int>(), last = new HashSet<int>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton(int button) => held.Contains(-1 - button);
		public static bool GetMouseButtonDown(int button) => held.Contains(-1 - button) && !last.Contains(-1 - button);
		public static bool GetMouseButtonUp(int button) => !held.Contains(-1 - button) && last.Contains(-1 - button);
		public static bool GetKeyDown(KeyCode key) => held.Contains((int)key) && !last.Contains((int)key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains((int)key) && last.Contains((int)key);
		/// <summary>
		/// An axis that no test has set reads 0, while Unity throws ArgumentException for an axis
		/// not set up in the project.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
	}

	public static class Screen {
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 1136;
		public static float dpi { get; internal set; } = 326;
	}

	/// <summary>
	/// This Button fires on the frame the pointer goes down, while Unity's fires when the click is
	/// released over the button; nothing is drawn.
	/// </summary>
	public static class GUI {
		/// <summary>True when this frame's click falls in the rect, measured from the top left.</summary>
		public static bool Button(Rect position, string text) =>
			Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
	}

	/// <summary>
	/// Values live only in memory and Host.Reset clears them; unlike Unity, nothing is written to
	/// disk.
	/// </summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static void SetInt(string key, int value) => values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
	}

	public static class Resources {
		public static Object Load(string path) => Host.Resources.TryGetValue(path, out Object o) ? o : null;
	}

	public static class Debug {
		/// <summary>The lines drawn this frame, as start and end points.</summary>
		public static List<(Vector3, Vector3)> lines = new List<(Vector3, Vector3)>();
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
		public static void LogError(object message) => Console.WriteLine("[error] " + message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) => lines.Add((start, start + dir));
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => lines.Add((start, end));
	}

	public static class SystemInfo {
		/// <summary>
		/// Gives a fixed model name, not the device's.
		/// </summary>
		public static string deviceModel => "Host";
		public static string operatingSystem => Environment.OSVersion.ToString();
	}

	public class WWW {
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class ExecuteInEditMode : Attribute { }
}
