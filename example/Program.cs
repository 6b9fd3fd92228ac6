/*
 * Drives the game without a screen from text commands. Main calls Scenes.Setup and then hands each
 * standard-input line to Run, until the input ends or Host.quit is set; it then broadcasts
 * OnApplicationQuit. Run echoes the command, reads up to two numbers from it and turns it into
 * host frames, direct changes to the apple, contacts or a state line. Manager, Apple and Nearest
 * search the live objects on every call, so each command acts on the scene that is current at that
 * moment.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: loads MainScene, then reads one command a line from standard input, echoes it
/// and plays it as the engine would deliver it, in frames of 1/60 s.
/// </summary>
public static class Program {
	public static void Main() {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Setup();
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			Run(line);
		}
		Host.Broadcast("OnApplicationQuit");
	}

	/// <summary>
	/// Integer halves of the screen size: with 1920×1080 this is (960, 540).
	/// </summary>
	static Vector3 Centre { get { return new Vector3(Screen.width / 2, Screen.height / 2, 0); } }

	/// <summary>The scene's manager: its LevelManager or CharacterManager.</summary>
	public static MonoBehaviour Manager {
		// LevelManager is looked up first; CharacterManager is used only when no LevelManager is
		// found.
		get { return (MonoBehaviour)Object.FindObjectOfType<LevelManager>() ?? Object.FindObjectOfType<CharacterManager>(); }
	}

	/// <summary>
	/// Needs a LevelManager, so the commands that use Apple only work in the level scene.
	/// </summary>
	static GameObject Apple { get { return Object.FindObjectOfType<LevelManager>().character; } }

	static T Nearest<T>() where T : Component {
		// Sorts every found component by its distance to the apple and returns the closest one, or
		// null when there are none.
		return Object.FindObjectsOfType<T>().OrderBy(c => (c.transform.position - Apple.transform.position).magnitude).FirstOrDefault();
	}

	public static void Run(string line) {
		// Empty entries are dropped, so repeated spaces do no harm and a blank line returns
		// without an echo.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		Console.WriteLine("> " + line);
		// A missing or unreadable number stays 0, because a failed TryParse writes 0 to its out
		// parameter.
		float a = 0, b = 0;
		if (words.Length > 1) {
			float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a);
		}
		if (words.Length > 2) {
			float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
		}
		switch (words[0]) {
			case "wait": Host.Wait(a); break;
			// click and hit read words[1] directly, so they need an argument.
			case "click": Click(words[1]); break;
			case "press": Host.SetMouse(true, Centre); break;
			case "release": Host.SetMouse(false, Centre); break;
			case "tap": Host.SetMouse(true, Centre); Host.SetMouse(false, Centre); break;
			case "drag":
				// Holds the button for 11 frames, moving x in steps of a/10. With a=100 it goes
				// 960, 970, … 1060, then releases at 1060.
				for (int i = 0; i <= 10; i++) {
					Host.SetMouse(true, Centre + new Vector3(a * i / 10, 0, 0));
				}
				Host.SetMouse(false, Centre + new Vector3(a, 0, 0));
				break;
			case "roll": Apple.GetComponent<Rigidbody2D>().velocity = new Vector2(a, b); break;
			case "move": Apple.transform.position += new Vector3(a, b, 0); break;
			case "hit": Hit(words[1]); break;
			case "key": Host.KeyUp(KeyCode.Escape); break;
			case "pause": Host.Broadcast("OnApplicationPause", true); break;
			case "resume": Host.Broadcast("OnApplicationPause", false); break;
			// The float is cast to int, so "seed 3.7" seeds with 3.
			case "seed": UnityEngine.Random.InitState((int)a); break;
			case "state": Console.WriteLine(State()); break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
	}

	/// <summary>As the engine runs a button's onClick: only through a shown button wired to the method. OnMute gets the settings menu's mute icon.</summary>
	static void Click(string method) {
		// A button counts as shown only if its position lies inside the screen rectangle.
		if (!Object.FindObjectsOfType<OnClick>().Any(b => b.method == method && b.transform.position.x >= 0 && b.transform.position.x <= Screen.width
				&& b.transform.position.y >= 0 && b.transform.position.y <= Screen.height)) {
			Console.WriteLine("no shown button runs " + method);
			return;
		}
		MonoBehaviour manager = Manager;
		MethodInfo m = manager.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
		// A method that takes a parameter gets the settings menu's userObject; the cast makes this
		// work only with a LevelManager.
		object[] args = m.GetParameters().Length == 0 ? null : new object[] { ((LevelManager)manager).settingsMenu.GetComponent<MenuAnimated>().userObject };
		try {
			m.Invoke(manager, args);
		} catch (TargetInvocationException e) {
			Console.WriteLine("Exception in " + method + ": " + e.InnerException);
		}
	}

	/// <summary>The contact that the physics would report, told to both sides; with none of that kind active, a line.</summary>
	static void Hit(string what) {
		Collider2D apple = Apple.GetComponent<Collider2D>();
		// Any word other than platform or coin selects the first BirdController found.
		Component other = what == "platform" ? Nearest<PlatformController>() : what == "coin" ? Nearest<CoinController>() : Object.FindObjectOfType<BirdController>();
		if (!other) {
			Console.WriteLine("no active " + what);
		} else if (what == "platform") {
			Host.Collide(apple, other.GetComponent<Collider2D>());
		} else if (what == "coin") {
			Host.Trigger(apple, other.GetComponent<Collider2D>());
		} else {
			// The bird is paired with the collider of worm1, not with the apple's own collider.
			Host.Trigger(other.GetComponent<Collider2D>(), Apple.GetComponent<AppleController>().worm1.GetComponent<Collider2D>());
		}
	}

	/// <summary>The scene, the prefs, the score and coins, the manager's active objects and its texts.</summary>
	public static string State() {
		MonoBehaviour manager = Manager;
		FieldInfo[] fields = manager.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
		// Names the manager's public fields whose GameObject is active in the hierarchy.
		string active = string.Join(",", fields.Where(f => f.GetValue(manager) is GameObject go && go.activeInHierarchy).Select(f => f.Name));
		string texts = string.Join(",", fields.Where(f => f.GetValue(manager) is Text t && t).Select(f => f.Name + "=" + ((Text)f.GetValue(manager)).text));
		LevelManager level = manager as LevelManager;
		// score and coins appear only for a LevelManager; coins is read from the static field.
		return "state scene=" + SceneManager.GetActiveScene().name + " prefs{" + string.Join(",", PlayerPrefs.all.Select(p => p.Key + "=" + p.Value)) + "}"
			+ (level ? " score=" + level.score + " coins=" + LevelManager.coins : "") + " active[" + active + "] texts{" + texts + "}";
	}
}
