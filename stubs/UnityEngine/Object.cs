// Stand-in for the Unity engine (not rebuilt): Object, GameObject, Component, Behaviour and
// MonoBehaviour, with Instantiate's deep copy, Destroy, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private string title;
		[NonSerialized] internal bool destroyed;

		public string name {
			get { return this is Component c ? c.gameObject.name : title; }
			set { if (this is Component c) c.gameObject.name = value; else title = value; }
		}

		public static implicit operator bool(Object o) {
			return !(o is null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Object o ? this == o : other == null && !this;
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		/// <summary>Copies the whole hierarchy; references inside it point at the copies.</summary>
		public static Object Instantiate(Object original) {
			// Only a GameObject or a Component can be copied here; any other Object, such as a
			// Material, fails the cast, unlike Unity, which copies any Object.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = source.CloneTree(null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component c) {
					CopyFields(c, (Component)pair.Value, map);
				}
			}
			Host.Wake(copy);
			return map[original];
		}

		/// <summary>As Unity's serialization: every field of an engine part, the public fields of a script.</summary>
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			// Private script fields marked SerializeField are skipped in this stub, unlike Unity,
			// which copies them with the public ones.
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)
						|| (!engine && !f.IsPublic)) {
						continue;
					}
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		/// <summary>
		/// A List field is not copied: the clone gets the same list object as the original, and
		/// references in it are not remapped. Unity gives the copy its own list. Only arrays are
		/// duplicated here.
		/// </summary>
		private static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o && map.TryGetValue(o, out Object copy)) {
				return copy;
			}
			if (value is Array array) {
				Array result = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++) {
					result.SetValue(Remap(array.GetValue(i), map), i);
				}
				return result;
			}
			return value;
		}

		/// <summary>
		/// Destruction happens at once in this stub and sends no OnDestroy, unlike Unity, which
		/// calls OnDestroy and removes the object only after the current frame's Update loop.
		/// </summary>
		public static void Destroy(Object obj) {
			if (!obj) {
				return;
			}
			if (obj is GameObject go) {
				go.transform.SetParent(null, false);
				go.DestroyTree();
			} else {
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		/// <summary>The components of type T on the active objects of the running scenes.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			return GameObject.live.FindAll(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object {
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.persistent = true;
		}
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> live = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool persistent, asset;
		private bool active = true;
		public string tag = "Untagged";
		public int layer;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, new Transform()) {
		}

		private GameObject(string name, Transform transform) {
			this.name = name;
			live.Add(this);
			if (transform != null) {
				Attach(transform);
			}
		}

		private void Attach(Component c) {
			c.go = this;
			components.Add(c);
			if (c is Transform t) {
				transform = t;
			}
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(name, null) { tag = tag, layer = layer, active = active };
			map[this] = copy;
			foreach (Component c in components) {
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			copy.transform.SetParent(parent, false);
			foreach (Transform child in transform.children) {
				child.gameObject.CloneTree(copy.transform, map);
			}
			return copy;
		}

		internal void DestroyTree() {
			destroyed = true;
			live.Remove(this);
			foreach (Component c in components) {
				c.destroyed = true;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.DestroyTree();
			}
		}

		/// <summary>Marks a registered asset (a prefab): it gets no messages and survives scene loads.</summary>
		internal void MakeAsset() {
			asset = true;
			live.Remove(this);
			foreach (Transform child in transform.children) {
				child.gameObject.MakeAsset();
			}
		}

		/// <summary>
		/// Neither OnEnable nor OnDisable is sent here, unlike Unity, which calls them when the
		/// object's active state changes.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
			if (value) {
				Host.Wake(this);
			}
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		public Component GetComponent(Type type) {
			return components.Find(type.IsInstanceOfType);
		}

		/// <summary>
		/// Inactive children are searched too in this stub, unlike Unity, whose
		/// GetComponentInChildren and GetComponentsInChildren skip inactive objects by default.
		/// </summary>
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		/// <summary>The object's own components first, then its children's, in order.</summary>
		public T[] GetComponentsInChildren<T>() {
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list) {
			foreach (Component c in components) {
				if (c is T found) {
					list.Add(found);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Collect(list);
			}
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) {
					return found;
				}
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is Transform t) {
				t.Adopt(transform);
				components.Remove(transform);
			}
			Attach(c);
			Host.Wake(this);
			return c;
		}

		/// <summary>Calls the named method, private ones included, on every enabled script of the object.</summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled) {
					Host.Send(mb, methodName, value);
				}
			}
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() {
			return go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return go.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>() {
			return go.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName, object value = null) {
			go.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;

		public bool isActiveAndEnabled { get { return enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public void Invoke(string methodName, float time) {
			Host.invocations.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time });
		}

		public void CancelInvoke() {
			Host.invocations.ForEach(i => i.done |= i.owner == this);
		}

		/// <summary>
		/// A routine on an inactive object still starts and runs to its first yield here. Unity
		/// refuses to start it and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			return Host.StartRoutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return Host.StartRoutine(this, (IEnumerator)Host.Send(this, methodName), methodName);
		}

		public void StopCoroutine(string methodName) {
			Host.routines.ForEach(r => r.done |= r.owner == this && r.name == methodName);
		}
	}

	public class Coroutine {
	}

	public class YieldInstruction {
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// The host treats this like yield return null, so the routine resumes on the next frame,
	/// unlike Unity, which resumes it at the end of the same frame.
	/// </summary>
	public class WaitForEndOfFrame : YieldInstruction {
	}

	public class WaitWhile : YieldInstruction {
		internal Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) {
			this.predicate = predicate;
		}
	}
}
