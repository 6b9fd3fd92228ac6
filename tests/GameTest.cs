using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does and keeps what it prints; a script's exception,
/// which the engine only prints, fails the test.
/// </summary>
public abstract class GameTest : IDisposable {
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter printed = new StringWriter();

	protected GameTest() {
		Console.SetOut(printed);
		StandInStore.pays = false;
		GlobalManager.lastAdTime = default(DateTime);
		Scenes.Setup();
	}

	public void Dispose() {
		Console.SetOut(console);
		Assert.DoesNotContain("Exception", Printed);
	}

	protected string Printed { get { return printed.ToString(); } }
	protected static LevelManager Level { get { return Object.FindObjectOfType<LevelManager>(); } }
	protected static CharacterManager Characters { get { return Object.FindObjectOfType<CharacterManager>(); } }
	protected static AppleController Apple { get { return Level.character.GetComponent<AppleController>(); } }

	protected static void Run(params string[] commands) {
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	/// <summary>Loads the scene of a player who has finished the tutorial, with these prefs.</summary>
	protected static void Load(string scene, params (string key, int value)[] prefs) {
		PlayerPrefs.SetInt("tutorialFinished", 1);
		foreach ((string key, int value) in prefs) {
			PlayerPrefs.SetInt(key, value);
		}
		Host.LoadScene(scene);
		Host.Step();
	}

	/// <summary>Starts a round after the tutorial and lets the menus settle.</summary>
	protected static void StartRound(params (string key, int value)[] prefs) {
		Load("MainScene", prefs);
		Run("click StartGame", "wait 1");
	}

	/// <summary>Lets the apple fall off with no revive offered, up to the game-over screen.</summary>
	protected static void Lose() {
		Apple.reviveUsed = true;
		Run("roll 0 -10", "wait 2");
	}

	protected static int Count(string text, string part) {
		return text.Split(part).Length - 1;
	}
}
