// A plain stand-in for the Unity engine, which can't run here: only the members that the game's
// scripts, the console host and the tests call. The world is flat (seen from the top): rotations
// turn around the y axis only, and a child's position does not follow its parent's.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public class Object {
		internal bool dead;
		public virtual string name { get; set; }

		// A destroyed object equals null and converts to false, as in Unity.
		public static implicit operator bool (Object o) => !ReferenceEquals (o, null) && !o.dead;
		public static bool operator == (Object a, Object b) => ReferenceEquals (a, b) || (!a && !b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object o) => base.Equals (o);
		public override int GetHashCode () => base.GetHashCode ();

		// Copies the whole tree; references into the tree point into the copy, others stay.
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject root = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object> ();
			void collect (GameObject g) {
				map [g] = g.MemberwiseClone () as Object;
				foreach (var c in g.comps) map [c] = c.MemberwiseClone () as Object;
				foreach (var t in g.transform.children) collect (t.gameObject);
			}
			collect (root);
			foreach (var copy in map.Values) {
				for (var type = copy.GetType (); type != typeof (object); type = type.BaseType)
					foreach (var f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue (copy, Remap (f.GetValue (copy), map));
				if (copy is MonoBehaviour m) m.started = false;
				if (copy is GameObject g) Loop.scene.Add (g);
			}
			var r = (GameObject)map [root];
			r.transform.SetParent (null);
			r.transform.position = position;
			r.transform.rotation = rotation;
			return (T)map [original];
		}

		static object Remap (object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue (o, out var c) ? c : o;
			if (v is Material mat) return new Material { mainTexture = mat.mainTexture };
			if (v is IDictionary d) {
				var n = (IDictionary)Activator.CreateInstance (v.GetType ());
				foreach (DictionaryEntry e in d) n [e.Key] = Remap (e.Value, map);
				return n;
			}
			if (v is IList l && !(v is Array)) {
				var n = (IList)Activator.CreateInstance (v.GetType ());
				foreach (var e in l) n.Add (Remap (e, map));
				return n;
			}
			return v;
		}

		/// <summary>
		/// Here destruction takes effect at once, so the object equals null right after the call;
		/// Unity delays it until the end of the current frame.
		/// </summary>
		public static void Destroy (Object o, float t = 0) {
			if (t > 0) {
				Loop.later.Add ((Time.now + t, o));
				return;
			}
			if (o is GameObject g) {
				foreach (var c in g.transform.children.ToList ()) Destroy (c.gameObject);
				g.transform.SetParent (null);
				foreach (var c in g.comps) c.dead = true;
				Loop.scene.Remove (g);
			}
			o.dead = true;
		}

		// Active components of type T in the loaded scene.
		public static T[] FindObjectsOfType<T> () => Loop.scene.Where (g => g.activeInHierarchy).SelectMany (g => g.comps.OfType<T> ()).ToArray ();
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		bool active = true;
		internal List<Component> comps = new List<Component> ();
		public Transform transform { get; private set; }

		public GameObject (string name = "GameObject") {
			this.name = name;
			transform = AddComponent<Transform> ();
			Loop.scene.Add (this);
		}

		// Makes this tree a template: out of the scene, never run, only copied.
		public GameObject Prefab () {
			Loop.scene.Remove (this);
			foreach (var t in transform.children) t.gameObject.Prefab ();
			return this;
		}

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive (bool value) => active = value;
		public T GetComponent<T> () => comps.OfType<T> ().FirstOrDefault ();
		public T AddComponent<T> () where T : Component {
			var c = Activator.CreateInstance<T> ();
			c.gameObject = this;
			comps.Add (c);
			return c;
		}
		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
		public static GameObject[] FindGameObjectsWithTag (string tag) => Loop.scene.Where (g => g.tag == tag && g.activeInHierarchy).ToArray ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		internal List<Transform> children = new List<Transform> ();
		Transform p;
		public Transform parent => p;
		public void SetParent (Transform t) {
			if (!ReferenceEquals (p, null)) p.children.Remove (this);
			p = t;
			if (!ReferenceEquals (t, null)) t.children.Add (this);
		}
		public Transform Find (string n) => children.FirstOrDefault (c => c.name == n);
		public void Translate (Vector3 v) => position += rotation * v;
		public void LookAt (Transform t) => rotation = Quaternion.LookRotation (t.position - position);
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public Coroutine StartCoroutine (IEnumerator routine) {
			var c = new Coroutine { owner = this, routine = routine };
			Loop.Resume (c);
			return c;
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double at;
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	// The frame loop that Unity runs: the host paces it to real time, tests run it unpaced.
	public static class Loop {
		public const float step = 0.02f;
		internal static List<GameObject> scene = new List<GameObject> ();
		internal static List<(double at, Object o)> later = new List<(double, Object)> ();
		static List<Coroutine> waiting = new List<Coroutine> ();
		static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action> ();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		class MainThread : SynchronizationContext {
			public override void Post (SendOrPostCallback d, object state) => posted.Enqueue (() => d (state));
		}

		// async void methods resume between frames on the thread that runs them.
		internal static void Install () {
			if (!(SynchronizationContext.Current is MainThread)) SynchronizationContext.SetSynchronizationContext (new MainThread ());
		}

		internal static void Resume (Coroutine c) {
			if (!c.routine.MoveNext ()) return;
			c.at = c.routine.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
			waiting.Add (c);
		}

		// Calls method on the active behaviours: Start on those not started, the rest on those started.
		static bool Call (string method, bool start = false) {
			bool called = false;
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour> ()) {
				if (b.dead || !b.gameObject.activeInHierarchy || b.started == start) continue;
				b.started = called = true;
				var key = (b.GetType (), method);
				if (!methods.TryGetValue (key, out var m)) methods [key] = m = key.Item1.GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				m?.Invoke (b, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			return called;
		}

		public static void Frame () {
			Install ();
			Input.down = Input.next;
			Input.next = null;
			// deltaTime is always step times timeScale here, while in Unity it is the measured
			// length of the last frame.
			Time.deltaTime = step * Time.timeScale;
			Time.now += Time.deltaTime;
			while (Call ("Start", true)) { }
			// Every started behaviour gets FixedUpdate exactly once per frame here; Unity runs it
			// on its own fixed timestep, zero or several times in a frame.
			Call ("FixedUpdate");
			Call ("Update");
			var now = waiting;
			waiting = new List<Coroutine> ();
			foreach (var c in now) {
				if (!c.owner) continue;
				if (Time.now >= c.at - 1e-6) Resume (c); else waiting.Add (c);
			}
			GUI.drawn.Clear ();
			Call ("OnGUI");
			while (posted.TryDequeue (out var a)) a ();
			foreach (var d in later.Where (d => Time.now >= d.at - 1e-6).ToList ()) {
				later.Remove (d);
				if (d.o) Object.Destroy (d.o);
			}
			Input.down = null;
		}

		public static void Run (float seconds, bool paced = false) {
			var clock = System.Diagnostics.Stopwatch.StartNew ();
			for (int i = 1; i <= Math.Round (seconds / step); i++) {
				Frame ();
				if (paced) Thread.Sleep (Math.Max (0, (int)(i * step * 1000 - clock.ElapsedMilliseconds)));
			}
		}
	}

	public static class Time {
		internal static double now;
		public static float time => (float)now;
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Random {
		static System.Random r = new System.Random ();
		public static int Range (int min, int max) => max <= min ? min : r.Next (min, max);
		/// <summary>
		/// max is never returned here, since NextDouble stays below 1; Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)r.NextDouble () * (max - min);
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		public static int FloorToInt (float f) => (int)Math.Floor (f);
		public static int CeilToInt (float f) => (int)Math.Ceiling (f);
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt (sqrMagnitude);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public static Vector3 operator * (float f, Vector3 a) => a * f;
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public override string ToString () => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	// A turn around the y axis, in degrees.
	public struct Quaternion {
		float yaw;
		public static Quaternion identity => default;
		public static Quaternion LookRotation (Vector3 forward) => new Quaternion { yaw = (float)(Math.Atan2 (forward.x, forward.z) * 180 / Math.PI) };
		public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
			float turn = ((b.yaw - a.yaw) % 360 + 540) % 360 - 180;
			return new Quaternion { yaw = a.yaw + turn * Math.Clamp (t, 0, 1) };
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			double r = q.yaw * Math.PI / 180;
			return new Vector3 ((float)(v.x * Math.Cos (r) + v.z * Math.Sin (r)), v.y, (float)(v.z * Math.Cos (r) - v.x * Math.Sin (r)));
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class PlayerPrefs {
		static string file = Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "playerprefs.txt";
		static Dictionary<string, string> saved;
		static Dictionary<string, string> all => saved ??= File.Exists (file)
			? File.ReadAllLines (file).Select (l => l.Split ('=', 2)).ToDictionary (p => p [0], p => p [1])
			: new Dictionary<string, string> ();
		public static int GetInt (string key) => int.TryParse (all.GetValueOrDefault (key), out var v) ? v : 0;
		public static void SetInt (string key, int value) => all [key] = value.ToString ();
		public static string GetString (string key) => all.GetValueOrDefault (key, string.Empty);
		public static void SetString (string key, string value) => all [key] = value;
		public static void DeleteAll () => all.Clear ();
		public static void Save () => File.WriteAllLines (file, all.Select (p => p.Key + "=" + p.Value));
	}

	public enum KeyCode { Delete, Insert }

	public static class Input {
		internal static KeyCode? next, down;
		// The host presses a key: it is down during the next frame.
		public static void Press (KeyCode key) => next = key;
		public static bool GetKeyDown (KeyCode key) => down == key;
		/// <summary>
		/// An unknown key name gives false here; Unity throws an ArgumentException for it.
		/// </summary>
		public static bool GetKeyDown (string key) => down?.ToString ().ToLowerInvariant () == key;
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
		public static void LogError (object message) => Console.Error.WriteLine (message);
	}

	public static class Resources {
		static Dictionary<string, Object> registered = new Dictionary<string, Object> ();
		public static void Add (string path, Object o) => registered [path] = o is GameObject g ? g.Prefab () : o;
		public static Object Load (string path) => registered.GetValueOrDefault (path);
		public static Object Load (string path, Type type) => type.IsInstanceOfType (Load (path)) ? Load (path) : null;
	}

	public class Texture : Object { }
	public class Texture2D : Texture {
		public Texture2D (int width, int height) { }
	}
	public class Material {
		public Texture mainTexture;
	}
	public class Renderer : Component {
		public Material material = new Material ();
	}
	public class TextMesh : Component {
		public string text;
		public Color color;
	}

	public class Camera : Component {
		/// <summary>
		/// Ignores the camera's position and rotation and maps one world unit to 10 pixels around
		/// the screen centre; Unity projects through the camera.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 p) => new Vector3 (Screen.width / 2 + p.x * 10, Screen.height / 2 + p.z * 10, p.y);
	}

	public static class Screen {
		public static int width => 1280;
		public static int height => 720;
	}

	public static class GUI {
		public static readonly List<(Rect rect, Texture texture)> drawn = new List<(Rect, Texture)> ();
		public static void DrawTexture (Rect position, Texture image) => drawn.Add ((position, image));
	}

	public class AudioClip : Object { }
	public class AudioSource : Component {
		public static readonly List<string> played = new List<string> ();
		public AudioClip clip;
		/// <summary>
		/// Only records the clip's name and nothing is heard, unlike Unity, which plays the clip.
		/// </summary>
		public void Play () => played.Add (clip.name);
	}

	public struct AnimatorStateInfo { }
	public class StateMachineBehaviour : Object {
		public virtual void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
	public class Animator : Component {
		public Dictionary<string, int> integers = new Dictionary<string, int> ();
		public Dictionary<string, List<StateMachineBehaviour>> states = new Dictionary<string, List<StateMachineBehaviour>> ();
		public void SetInteger (string name, int value) => integers [name] = value;
		public void SetTrigger (string name) {
			// Runs OnStateEnter at once on the behaviours listed under the trigger's name; Unity
			// only sets the trigger and enters states through the controller's transitions.
			foreach (var b in states.GetValueOrDefault (name) ?? new List<StateMachineBehaviour> ()) b.OnStateEnter (this, default, 0);
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		static Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		// The host registers the code that builds each scene.
		public static void Add (string name, Action build) => builders [name] = build;
		public static void LoadScene (string name) {
			Loop.Install ();
			foreach (var g in Loop.scene.ToList ()) Object.Destroy (g);
			// The new scene is built within this call; Unity finishes loading it in the next
			// frame.
			builders [name] ();
		}
		public static AsyncOperation LoadSceneAsync (string name) {
			LoadScene (name);
			return new AsyncOperation ();
		}
	}
	public class AsyncOperation {
		/// <summary>
		/// Done at once here, while Unity's operation completes over later frames.
		/// </summary>
		public bool isDone => true;
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
	}
	public class Slider : Component {
		public float value;
	}
	public class InputField : Component {
		public string text = string.Empty;
	}
}

namespace UnityEngine.AI {
	// Walks straight to its destination: there is no navigation mesh.
	public class NavMeshAgent : MonoBehaviour {
		public float speed;
		Vector3? destination;
		public void SetDestination (Vector3 target) => destination = target;
		void Update () {
			if (destination == null) return;
			Vector3 way = destination.Value - transform.position;
			float move = speed * Time.deltaTime;
			transform.position = way.magnitude <= move ? destination.Value : transform.position + way * (move / way.magnitude);
		}
	}
}
