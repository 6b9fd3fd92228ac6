// Stand-in for the Unity engine (not rebuilt): the host's side, not Unity's API. The example and the
// tests register scenes and prefabs, step frames, set input and deliver contacts through it; it sends
// the scripts their messages (Awake, Start, FixedUpdate, Update, contacts) and runs Invoke and
// coroutines as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Host {
		internal class Invocation {
			public MonoBehaviour owner;
			public string method;
			public float at;
			public bool done;
		}

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public string name;
			public float until;
			public Func<bool> whilst;
			public int frame;
			public bool done;
		}

		internal static List<Invocation> invocations = new List<Invocation>();
		internal static List<Routine> routines = new List<Routine>();
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static int loading;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quit;

		public static void RegisterScene(string sceneName, Action build) {
			SceneManager.builders[sceneName] = build;
		}

		/// <summary>Loads a scene now, as the engine does at start.</summary>
		public static void LoadScene(string sceneName) {
			SceneManager.Load(sceneName);
		}

		/// <summary>Runs build with no Awake, then wakes every active object, as a scene load does.</summary>
		public static void Build(Action build) {
			loading++;
			try {
				build();
			} finally {
				loading--;
			}
			foreach (GameObject go in GameObject.live.ToArray()) {
				Wake(go);
			}
		}

		/// <summary>Forgets every object, pref, timer and registration.</summary>
		public static void Reset() {
			foreach (GameObject go in GameObject.live.ToArray()) {
				Object.Destroy(go);
			}
			invocations.Clear();
			routines.Clear();
			Resources.assets.Clear();
			PlayerPrefs.all.Clear();
			SceneManager.pending = null;
			SceneManager.preloading = null;
			Time.time = Time.frameCount = 0;
			Input.held = Input.wasHeld = false;
			AudioListener.volume = 1;
			Random.InitState(0);
			quit = false;
		}

		internal static void Wake(GameObject go) {
			if (loading > 0 || !go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.awoken && mb) {
					mb.awoken = true;
					Send(mb, "Awake");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				Wake(child.gameObject);
			}
		}

		/// <summary>Calls the named method, private ones included; an exception is printed, as Unity logs it.</summary>
		internal static object Send(MonoBehaviour target, string method, params object[] args) {
			Type type = target.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m)) {
				for (Type t = type; m == null && t != null; t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method);
				}
				methods[(type, method)] = m;
			}
			try {
				return m?.Invoke(target, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.Log("Exception in " + type.Name + "." + method + ": " + e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name) {
			Routine r = new Routine { owner = owner, body = body, name = name };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		private static void Advance(Routine r) {
			bool more;
			try {
				more = r.body.MoveNext();
			} catch (Exception e) {
				Debug.Log("Exception in coroutine " + r.name + ": " + e);
				more = false;
			}
			r.done |= !more;
			r.frame = Time.frameCount;
			r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			r.whilst = (r.body.Current as WaitWhile)?.predicate;
		}

		/// <summary>One frame of 1/60 s: Start, FixedUpdate, the bodies' moves, Update, Invoke, coroutines, a scene change.</summary>
		public static void Step() {
			Time.frameCount++;
			Time.time = Time.frameCount * Time.deltaTime;
			MonoBehaviour[] scripts = GameObject.live.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour mb in scripts) {
				if (mb.awoken && !mb.started && mb.isActiveAndEnabled) {
					mb.started = true;
					Send(mb, "Start");
				}
			}
			Message(scripts, "FixedUpdate");
			foreach (GameObject go in GameObject.live.ToArray()) {
				Rigidbody2D body = go.GetComponent<Rigidbody2D>();
				if (body && go.activeInHierarchy) {
					go.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				}
			}
			Message(scripts, "Update");
			foreach (Invocation i in invocations.ToArray()) {
				if (!i.done && Time.time >= i.at - 1e-4f) {
					i.done = true;
					if (i.owner) {
						Send(i.owner, i.method);
					}
				}
			}
			invocations.RemoveAll(i => i.done);
			foreach (Routine r in routines.ToArray()) {
				r.done |= !r.owner || !r.owner.gameObject.activeInHierarchy;
				if (!r.done && r.frame != Time.frameCount && Time.time >= r.until - 1e-4f && (r.whilst == null || !r.whilst())) {
					Advance(r);
				}
			}
			routines.RemoveAll(r => r.done);
			SceneManager.EndOfFrame();
			Input.wasHeld = Input.held;
			Input.keyUp = KeyCode.None;
		}

		private static void Message(MonoBehaviour[] scripts, string method) {
			foreach (MonoBehaviour mb in scripts) {
				if (mb.started && mb.isActiveAndEnabled) {
					Send(mb, method);
				}
			}
		}

		/// <summary>Runs frames for the given seconds.</summary>
		public static void Wait(float seconds) {
			for (int i = Mathf.FloorToInt(seconds * 60 + 0.5f); i > 0; i--) {
				Step();
			}
		}

		/// <summary>Holds or lets go of the mouse button (a touch) for the next frame.</summary>
		public static void SetMouse(bool held, Vector3 position) {
			Input.held = held;
			Input.mousePosition = position;
			Step();
		}

		public static void KeyUp(KeyCode key) {
			Input.keyUp = key;
			Step();
		}

		/// <summary>A collision of two enabled colliders, told to both objects.</summary>
		public static void Collide(Collider2D a, Collider2D b) {
			if (a.isActiveAndEnabled && b.isActiveAndEnabled) {
				a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
				b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
			}
		}

		/// <summary>A trigger contact of two enabled colliders, told to both objects.</summary>
		public static void Trigger(Collider2D a, Collider2D b) {
			if (a.isActiveAndEnabled && b.isActiveAndEnabled) {
				a.gameObject.SendMessage("OnTriggerEnter2D", b);
				b.gameObject.SendMessage("OnTriggerEnter2D", a);
			}
		}

		/// <summary>Tells every script of the running objects, as the engine does on pause, resume and quit.</summary>
		public static void Broadcast(string method, object value = null) {
			foreach (GameObject go in GameObject.live.ToArray()) {
				go.SendMessage(method, value);
			}
		}
	}
}
