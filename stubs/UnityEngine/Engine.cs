// Stands in for the Unity engine: the frame loop, the physics step, levels, input, time, prefs and logs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> scene = new List<GameObject> ();
		internal static List<GameObject> destroys = new List<GameObject> ();
		internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)> ();
		internal static (string name, Action build)[] levels;
		internal static int load = -1;
		public static bool quit;
		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		private static List<(MonoBehaviour owner, IEnumerator routine, float until)> coroutines = new List<(MonoBehaviour, IEnumerator, float)> ();
		private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo> ();

		public static void Start (params (string name, Action build)[] levelsInBuildOrder)
		{
			foreach (GameObject go in scene.ToArray ()) {
				Kill (go);
			}
			(levels, quit, Time.time, Input.held, Input.before) = (levelsInBuildOrder, false, 0, new Dictionary<string, float> (), new Dictionary<string, float> ());
			destroys.Clear ();
			ignored.Clear ();
			touching.Clear ();
			coroutines.Clear ();
			// Prefs are wiped on every Start, while Unity keeps them between runs.
			PlayerPrefs.floats.Clear ();
			Load (0);
		}

		public static void Prefab (params GameObject[] prefabs)
		{
			foreach (Transform t in prefabs.SelectMany (prefab => prefab.GetComponentsInChildren<Transform> ())) {
				scene.Remove (t.gameObject);
			}
		}

		public static void Frame (Dictionary<string, float> inputs)
		{
			(Input.before, Input.held) = (Input.held, inputs);
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour behaviour in Live ().SelectMany (go => go.components.OfType<MonoBehaviour> ()).ToArray ()) {
				if (!behaviour.started && behaviour.enabled) {
					behaviour.started = true;
					Call (behaviour, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, while Unity may run it zero or several
			// times per frame.
			Send ("FixedUpdate");
			Step ();
			Send ("Update");
			foreach (var coroutine in coroutines.ToArray ()) {
				if (!coroutine.owner || Time.time >= coroutine.until) {
					coroutines.Remove (coroutine);
					if (coroutine.owner) {
						Resume (coroutine.owner, coroutine.routine);
					}
				}
			}
			foreach (GameObject go in destroys.ToArray ()) {
				Kill (go);
			}
			destroys.Clear ();
			if (load >= 0) {
				Load (load);
			}
		}

		internal static GameObject[] Live ()
		{
			return scene.Where (go => go.activeInHierarchy).ToArray ();
		}

		internal static void Awake (MonoBehaviour behaviour)
		{
			if (!behaviour.awoken) {
				behaviour.awoken = true;
				Call (behaviour, "Awake");
			}
		}

		internal static void Resume (MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				coroutines.Add ((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime)));
			}
		}

		private static void Load (int index)
		{
			load = -1;
			foreach (GameObject go in scene.ToArray ()) {
				if (!go.transform.root.gameObject.kept) {
					Kill (go);
				}
			}
			Application.loadedLevel = index;
			Console.WriteLine ("loaded " + levels[index].name);
			levels[index].build ();
			foreach (MonoBehaviour behaviour in scene.SelectMany (go => go.components.OfType<MonoBehaviour> ()).ToArray ()) {
				Awake (behaviour);
			}
		}

		private static void Kill (GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform> ()) {
				t.gameObject.destroyed = true;
				t.gameObject.components.ForEach (component => component.destroyed = true);
				scene.Remove (t.gameObject);
			}
		}

		private static void Send (string message)
		{
			foreach (GameObject go in Live ()) {
				Send (go, message);
			}
		}

		private static void Send (GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour> ().ToArray ()) {
				if (behaviour.started && behaviour.enabled) {
					Call (behaviour, message, args);
				}
			}
		}

		private static void Call (MonoBehaviour behaviour, string message, params object[] args)
		{
			var key = (behaviour.GetType (), message);
			if (!messages.TryGetValue (key, out MethodInfo method)) {
				messages[key] = method = key.Item1.GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			try {
				method?.Invoke (behaviour, args);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
			}
		}

		private static void Step ()
		{
			GameObject[] live = Live ();
			foreach (Rigidbody body in live.SelectMany (go => go.components.OfType<Rigidbody> ())) {
				body.velocity += Physics.gravity * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
				Collider collider = body.GetComponent<Collider> ();
				Bounds box = collider ? collider.bounds : new Bounds { center = body.transform.position };
				float bottom = box.center.y - box.extents.y;
				// Bodies are kept above y 0 as if on a floor, which Unity does not add.
				if (bottom < 0) {
					body.transform.position += new Vector3 (0, -bottom, 0);
					body.velocity.y = Math.Max (body.velocity.y, 0);
				}
			}
			Collider[] colliders = live.SelectMany (go => go.components.OfType<Collider> ()).Where (c => c.enabled).ToArray ();
			Bounds[] bounds = colliders.Select (c => c.bounds).ToArray ();
			var now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					var pair = (colliders[i], colliders[j]);
					if (colliders[i].transform.root != colliders[j].transform.root && !ignored.Contains (pair) && bounds[i].Overlaps (bounds[j])) {
						now.Add (pair);
					}
				}
			}
			// Only pairs with a trigger get an exit message; Unity also sends OnCollisionExit and
			// pushes solid bodies apart, which this step never does.
			foreach (var (a, b) in touching.Where (pair => !now.Contains (pair)).ToArray ()) {
				if (a.isTrigger || b.isTrigger) {
					Touch ("OnTriggerExit", a, b);
				}
			}
			foreach (var (a, b) in now.Where (pair => !touching.Contains (pair)).ToArray ()) {
				Touch (a.isTrigger || b.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", a, b);
			}
			touching = now;
		}

		private static void Touch (string message, Collider a, Collider b)
		{
			foreach (var (self, other) in new[] { (a, b), (b, a) }) {
				if (self) {
					Send (self.gameObject, message, message == "OnCollisionEnter" ? new Collision { collider = other } : other);
				}
			}
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName => Engine.levels[loadedLevel].name;

		public static void LoadLevel (int index)
		{
			Engine.load = index;
		}

		public static void LoadLevel (string name)
		{
			Engine.load = Array.FindIndex (Engine.levels, level => level.name == name);
		}

		public static void Quit ()
		{
			Engine.quit = true;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 0.02 s, whereas Unity's deltaTime varies from frame to frame.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float time { get; internal set; }
	}

	public static class Input
	{
		internal static Dictionary<string, float> held;
		internal static Dictionary<string, float> before;

		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => held.Keys.Any (key => !before.ContainsKey (key));

		public static float GetAxisRaw (string axisName)
		{
			return held.GetValueOrDefault (axisName);
		}

		public static bool GetButton (string buttonName)
		{
			return held.ContainsKey (buttonName);
		}

		public static bool GetButtonDown (string buttonName)
		{
			return held.ContainsKey (buttonName) && !before.ContainsKey (buttonName);
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);

		public static void IgnoreCollision (Collider collider1, Collider collider2, bool ignore = true)
		{
			foreach (var pair in new[] { (collider1, collider2), (collider2, collider1) }) {
				if (ignore) {
					Engine.ignored.Add (pair);
				} else {
					Engine.ignored.Remove (pair);
				}
			}
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance)
		{
			direction /= MathF.Sqrt (direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			// A downward ray that reaches y 0 hits the same floor even with no collider there,
			// unlike Unity.
			if (direction.y < 0 && origin.y >= 0 && origin.y <= -direction.y * maxDistance) {
				return true;
			}
			foreach (Collider collider in Object.FindObjectsOfType<Collider> ().Where (c => c.enabled)) {
				Bounds box = collider.bounds;
				float near = 0, far = maxDistance;
				for (int i = 0; i < 3; i++) {
					float low = (box.center[i] - box.extents[i] - origin[i]) / direction[i];
					float high = (box.center[i] + box.extents[i] - origin[i]) / direction[i];
					near = Math.Max (near, Math.Min (low, high));
					far = Math.Min (far, Math.Max (low, high));
				}
				if (near <= far && !box.Overlaps (new Bounds { center = origin })) {
					return true;
				}
			}
			return false;
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, float> floats = new Dictionary<string, float> ();

		public static bool HasKey (string key)
		{
			return floats.ContainsKey (key);
		}

		public static float GetFloat (string key)
		{
			return floats.GetValueOrDefault (key);
		}

		public static void SetFloat (string key, float value)
		{
			floats[key] = value;
		}

		public static void Save ()
		{
			// Prefs are kept for the run: there is no disk to write them to.
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine ("error: " + message);
		}

		public static void DrawLine (Vector3 start, Vector3 end)
		{
			// Draws in the editor's scene view only: nothing is drawn here.
		}
	}
}
