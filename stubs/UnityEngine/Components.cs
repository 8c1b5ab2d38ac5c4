// Stand-in for the Unity engine's built-in components: physics without simulation (Rigidbody,
// BoxCollider, Physics queries, LayerMask, Collision), Camera, rendering data (Renderer,
// Material, Mesh, Texture2D, Sprite), Animator and audio (AudioSource, AudioClip, AudioSettings).
// Nothing is drawn or heard; each holds its values and records what it was asked to do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic, freezeRotation;
		public float drag, angularDrag;
		/// <summary>Every force added, in order.</summary>
		public List<Vector3> forces = new List<Vector3>();
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			forces.Add(force);
			// A Force-mode push is only recorded and never changes velocity, and an impulse adds
			// the whole force to velocity. Unity integrates both and divides by mass.
			if (mode == ForceMode.Impulse) velocity += force;
		}
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0) =>
			forces.Add((transform.position - position).normalized * force);
		public void WakeUp() { }
		/// <summary>
		/// Unlike Unity, only linear velocity decides sleep here.
		/// </summary>
		public bool IsSleeping() => velocity.sqrMagnitude < 1e-4f;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;

		internal bool Hit(Ray ray, out RaycastHit hit) {
			hit = default;
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = Vector3.Scale(Transform.Inv(transform.lossyScale), Quaternion.Inverse(transform.rotation) * ray.direction);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++) {
				float h = Mathf.Abs(size[i]) / 2;
				if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < -h || o[i] > h) return false; continue; }
				float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
			}
			// A ray starting inside a box does not hit it, as in the engine.
			if (tmin > tmax || tmin < 0) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			hit.distance = tmin;
			hit.point = ray.GetPoint(tmin);
			hit.normal = (transform.rotation * Vector3.Scale(Transform.Inv(transform.lossyScale), n)).normalized;
			hit.collider = this;
			return true;
		}
	}

	public class Collision {
		public Collider collider { get; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.rigidbody;
		public Collision(Collider other) { collider = other; }
	}

	public struct LayerMask {
		/// <summary>The engine's built-in layers and the project's own, by index.</summary>
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Block", "Danger", "FinnishPoint" };
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
		public static int NameToLayer(string name) => Array.IndexOf(layers, name);
		public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>The nearest hit among the active box colliders on the mask's layers.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default;
			bool any = false;
			// Only box colliders are tested; Unity also hits every other collider shape.
			foreach (BoxCollider box in Host.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
				.SelectMany(g => g.components.OfType<BoxCollider>()).ToArray()) {
				if (box.enabled && box.Hit(ray, out RaycastHit h) && h.distance <= maxDistance && (!any || h.distance < hitInfo.distance)) {
					hitInfo = h;
					any = true;
				}
			}
			return any;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
			Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude);
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main => Host.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
		public Ray ScreenPointToRay(Vector3 p) {
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
			Vector3 d = new Vector3((2 * p.x / Screen.width - 1) * h * aspect, (2 * p.y / Screen.height - 1) * h, 1);
			// The ray starts at the camera's position, while Unity starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		public Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
	}

	public class Texture2D : Object { }
	public class Sprite : Object { }

	public class Renderer : Component {
		public bool enabled = true, castShadows = true;
		public Material sharedMaterial;
		/// <summary>
		/// Reading material gives the shared one. Unity's material getter gives this renderer its
		/// own copy, so here a change reaches every renderer that shares it.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value[0]; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public Transform[] bones;
	}

	public struct BoneWeight {
		public float weight0;
		public int boneIndex0;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Animator : Behaviour {
		public List<string> triggers = new List<string>();
		public void SetTrigger(string name) => triggers.Add(name);
	}

	public class AudioClip : Object {
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioSettings {
		public static double dspTime { get; internal set; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		/// <summary>What was played, with its volume, pitch and the audio-clock time it starts at.</summary>
		public List<(AudioClip clip, float volume, float pitch, double at)> plays = new List<(AudioClip, float, float, double)>();
		public void PlayOneShot(AudioClip c, float volumeScale) => plays.Add((c, volume * volumeScale, pitch, AudioSettings.dspTime));
		public void PlayScheduled(double time) => plays.Add((clip, volume, pitch, time));
	}
}
