// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Objects live in the host's scene (Host.cs), which
// runs their messages the way the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object equals null and tests false, as in the engine.
		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Returns the bare name, unlike Unity, whose Object.ToString adds the type in parentheses,
		/// as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name;

		public static Object Instantiate(Object original) => Host.Instantiate(original);
		public static T Instantiate<T>(T original) where T : Object => (T)Host.Instantiate(original);
		public static void Destroy(Object o) { if (o) Host.destroyQueue.Add(o); }
		public static void DestroyImmediate(Object o) => Host.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go) go.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab, keep;
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
		/// the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }

		public GameObject(string name) : this(name, typeof(Transform)) { }
		internal GameObject(string name, Type transformType) {
			this.name = name;
			transform = (Transform)Activator.CreateInstance(transformType, true);
			transform.gameObject = this;
			components.Add(transform);
			Host.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		internal bool InScene => !transform.root.gameObject.prefab && !destroyed;
		public bool activeInHierarchy => active && InScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Host.Activated(this);
			if (was && !activeInHierarchy) Host.Deactivated(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			// UI components need a RectTransform, which takes the place of the Transform.
			if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) {
				if (!(transform is RectTransform)) transform.BecomeRect();
				if (type == typeof(RectTransform)) return transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && !Host.loading) Host.Wake(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public Component[] GetComponentsInChildren(Type type) {
			List<Component> found = new List<Component>();
			Collect(transform, type, found);
			return found.ToArray();
		}
		static void Collect(Transform t, Type type, List<Component> found) {
			if (!t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.components.Where(c => type.IsInstanceOfType(c)));
			foreach (Transform child in t) Collect(child, type, found);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public AudioSource audio => GetComponent<AudioSource>();

		/// <summary>Calls the method of that name, of any access level, on each of the object's scripts.</summary>
		public void SendMessage(string methodName, object value = null) {
			// When no script has the method, nothing is reported here, unlike Unity's default
			// SendMessageOptions.RequireReceiver, which logs an error.
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = Host.FindMethod(c.GetType(), methodName);
				if (m != null && !c.destroyed) Host.Call(c, m, value);
			}
		}

		/// <summary>Finds an active object by name, or by a path of names such as "a/b/c".</summary>
		public static GameObject Find(string path) {
			string[] parts = path.Split('/');
			foreach (GameObject go in Host.objects.ToArray()) {
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == parts[i]; i--) t = t.parent;
				if (i < 0) return go;
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
		public Renderer renderer => gameObject.renderer;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Collider collider => gameObject.collider;
		public AudioSource audio => gameObject.audio;
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal bool awoken, started;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Host.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => _enabled && gameObject && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		public static void print(object message) => Debug.Log(message);
		public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation(this, methodName, Time.time + time, -1));
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invokes.Add(new Host.Invocation(this, methodName, Time.time + time, repeatRate));
		public void CancelInvoke() => Host.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking(string methodName) => Host.invokes.Any(i => i.owner == this && i.method == methodName);
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			if (Host.Step(c)) Host.coroutines.Add(c);
			return c;
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Quaternion rotation {
			get { return _parent == null ? lr : _parent.rotation * lr; }
			set { lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return _parent == null ? lp : _parent.TransformPoint(lp); }
			set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		/// <summary>
		/// Internal in this stub, though lossyScale is public in Unity.
		/// </summary>
		internal Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Inv(lossyScale), Quaternion.Inverse(rotation) * (p - position));
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		internal static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root => _parent == null ? this : _parent.root;
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			ls = _parent == null ? scale : Vector3.Scale(scale, Inv(_parent.lossyScale));
		}
		public Transform GetChild(int index) => children[index];
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = lr * q;
			else rotation = q * rotation;
		}

		internal void BecomeRect() {
			RectTransform r = new RectTransform { gameObject = gameObject, lp = lp, lr = lr, ls = ls, _parent = _parent, children = children };
			if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = r;
			foreach (Transform c in children) c._parent = r;
			gameObject.components[0] = r;
			gameObject.transform = r;
		}
		internal void CopyPose(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>Bottom-left, top-left, top-right, bottom-right, for a centred pivot.</summary>
		public void GetWorldCorners(Vector3[] corners) {
			float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
			corners[0] = TransformPoint(new Vector3(-w, -h, 0));
			corners[1] = TransformPoint(new Vector3(-w, h, 0));
			corners[2] = TransformPoint(new Vector3(w, h, 0));
			corners[3] = TransformPoint(new Vector3(w, -h, 0));
		}
	}
}
