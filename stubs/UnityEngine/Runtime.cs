// Stand-in for the Unity engine (not rebuilt): Time, Input (set by the host), Screen, SystemInfo,
// LayerMask, Application, Debug, Resources (what the host registered), PlayerPrefs (in memory)
// and SceneManager (builds the scenes the host registered).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Time {
		public static float time, timeScale = 1, deltaTime = 1 / 60f;
		public static int frameCount;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Escape }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	public static class Input {
		internal static bool held, wasHeld;
		internal static KeyCode keyUp;
		public static Vector3 mousePosition;
		public static List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
		public static bool GetKeyUp(KeyCode key) { return key == keyUp; }
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
	}

	public static class SystemInfo {
		public static string operatingSystem = "Android OS 10 / API-29";
	}

	public static class LayerMask {
		public static int NameToLayer(string layerName) {
			return layerName == "UI" ? 5 : -1;
		}
	}

	public static class Application {
		public static int targetFrameRate;

		public static void OpenURL(string url) {
			Debug.Log("[open] " + url);
		}

		public static void Quit() {
			Debug.Log("[quit]");
			Host.quit = true;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Resources {
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Host API: what Load gives under that name. A registered object becomes an asset.</summary>
		public static void Register(string path, Object asset) {
			(asset as GameObject)?.MakeAsset();
			assets[path] = asset;
		}

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		/// <summary>A sound or animator controller that no one registered is a blank one of that name.</summary>
		public static Object Load(string path, Type type) {
			if (assets.TryGetValue(path, out Object asset)) {
				return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : asset;
			}
			if (type == typeof(Object) || type == typeof(AudioClip)) {
				return assets[path] = new AudioClip { name = path };
			}
			if (type == typeof(RuntimeAnimatorController)) {
				return assets[path] = new RuntimeAnimatorController { name = path };
			}
			return null;
		}
	}

	public static class PlayerPrefs {
		/// <summary>Host API: every saved key and value.</summary>
		public static SortedDictionary<string, object> all = new SortedDictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { all[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return all.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { all[key] = value; }
	}

	public class AsyncOperation : YieldInstruction {
		public bool allowSceneActivation = true;
		internal string scene;
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string active = "", pending;
		internal static AsyncOperation preloading;

		public static Scene GetActiveScene() {
			return new Scene { name = active };
		}

		/// <summary>As in Unity, the scene changes at the end of the frame.</summary>
		public static void LoadScene(string sceneName) {
			pending = sceneName;
		}

		/// <summary>The scene comes in at the end of a frame where allowSceneActivation is true.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			return preloading = new AsyncOperation { scene = sceneName };
		}

		internal static void EndOfFrame() {
			if (preloading != null && preloading.allowSceneActivation) {
				pending = preloading.scene;
				preloading = null;
			}
			if (pending != null) {
				string sceneName = pending;
				pending = null;
				Load(sceneName);
			}
		}

		/// <summary>Destroys what DontDestroyOnLoad does not keep, then builds the scene.</summary>
		internal static void Load(string sceneName) {
			foreach (GameObject go in GameObject.live.ToArray()) {
				if (go && go.transform.parent == null && !go.persistent) {
					Object.Destroy(go);
				}
			}
			active = sceneName;
			Debug.Log("[scene] " + sceneName);
			Host.Build(builders[sceneName]);
		}
	}
}
