/*
 * Holds app-wide state and services behind a lazily created singleton that survives scene loads.
 * The first GetInstance call activates Google Play Games sign-in, starts a Flurry session,
 * instantiates the GlobalManager prefab from Resources and fills a name-to-clip table that
 * PlaySound and PlayBgr look up. Character unlocks are stored as a digit string in ObscuredPrefs,
 * read by IsCharacterAvailable and written by makeCharacterAvailable. Scene changes run as
 * coroutines on the instance, so it must exist before PerformTransition is called. PreloadScene
 * keeps a started load paused in a static field.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using CodeStage.AntiCheat.ObscuredTypes;
using Heyzap;

public class GlobalManager : MonoBehaviour {
	/// <summary>
	/// Equals the number of eject and hide clips registered in GetInstance, whose key suffixes run
	/// from 0 to 9.
	/// </summary>
	public static int totalChars = 10;
	public static int SECONDS_BETWEEN_REWARDED_ADS = 180;
	public static int UNLOCK_CHAR_COST = 100;
	public static int AD_REWARD = 20;

	public static string APPLE_APP_ID = "YOUR_APPLE_APP_ID";
	public static string ANDROID_PACKAGE_NAME = "rollyworms";
	public static string APPLE_LEADERBOARD_ID = "YOUR_APPLE_LEADERBOARD_ID";
	public static string GOOGLE_LEADERBOARD_ID = "YOUR_GOOGLE_LEADERBOARD_ID";
	/// <summary>
	/// Passed to FlurryAgent's onStartSession when GetInstance first runs.
	/// </summary>
	public static string flurryKey = "YOUR_FLURRY_API_KEY";

	public static int PLAYS_BEFORE_RATE = 15;

	/// <summary>
	/// The "__Internal" library binds to native code linked into the iOS player itself, so these
	/// calls resolve only in an iOS build.
	/// </summary>
	[DllImport ("__Internal", EntryPoint = "ShareIOS")]
	public static extern void ShareIOS(string str);

	[DllImport ("__Internal", EntryPoint = "ShowRateAlertWithText")]
	public static extern void ShowRateAlertWithText(string title, string message);

	private enum Scenes {
		MainScene,
		CharSelectionScene,
		RouletteScene
	}
	
	// Audio clips
	public AudioSource audioSfx;
	public AudioSource audioBgr;

	public String[] charNames;
	public GameObject character;

	/// <summary>
	/// Set by PreloadScene; the load it holds stays paused until its allowSceneActivation is set to
	/// true.
	/// </summary>
	private static AsyncOperation loadSceneOperation;
	private static UnityEngine.Object[] preloaded;
	/// <summary>
	/// Backing field for GetInstance; Unity's overloaded null check also treats a destroyed
	/// instance as missing.
	/// </summary>
	private static GlobalManager instance;
	public static Canvas canvas;
	public static DateTime lastAdTime;

	/// <summary>
	/// Parent for the screenshot images built in PerformTransitionCoroutine; it must be assigned
	/// before that coroutine runs.
	/// </summary>
	public static Canvas transitionCanvas;

	/// <summary>
	/// Filled once in GetInstance; keys are logical sound names and values are clips loaded from
	/// Resources, with several keys sharing the same clip.
	/// </summary>
	public Dictionary<string, AudioClip> sfxList;

	/// <summary>
	/// Handed to Social.localUser.Authenticate; it only logs the outcome and changes no state.
	/// </summary>
	private static Action<bool> authenticationCallback = delegate(bool success) {
		if (success) {
			Debug.Log("You've successfully logged in");
		} else {
			Debug.Log("Login failed for some reason");
		}
	};

	/// <summary>
	/// Creates and configures the singleton on first use and returns the same object on later
	/// calls. The setup runs only while instance is unset, so Play Games, Flurry and the clip table
	/// are initialised once unless the object is destroyed.
	/// </summary>
	public static GlobalManager GetInstance() {

		if (!instance) {
			
			GooglePlayGames.PlayGamesPlatform.Activate();
			Social.localUser.Authenticate(authenticationCallback);

			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();
			
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();



			FlurryAgent.Instance.onStartSession(flurryKey);


			Debug.Log("creating singleton instance____________++++++");
			instance = (GlobalManager)Instantiate(Resources.Load("GlobalManager", typeof(GlobalManager)));
			// Keeps the manager, its audio sources and its running coroutines alive across
			// SceneManager.LoadScene calls.
			DontDestroyOnLoad(instance);
			Application.targetFrameRate = 60;

			// Dictionary.Add throws on a repeated key, so every name added below must be unique.
			instance.sfxList = new Dictionary<string, AudioClip>();
			instance.sfxList.Add("bgr0", (AudioClip)Resources.Load("bgr0"));
			instance.sfxList.Add("tuk", (AudioClip)Resources.Load("tuk0"));
			instance.sfxList.Add("kar", (AudioClip)Resources.Load("kar0"));
			instance.sfxList.Add("rouletteTick", (AudioClip)Resources.Load("rouletteTick"));
			instance.sfxList.Add("shell", (AudioClip)Resources.Load("shell"));
			instance.sfxList.Add("message", (AudioClip)Resources.Load("message"));
			instance.sfxList.Add("revealCharacter", (AudioClip)Resources.Load("revealCharacter"));
			instance.sfxList.Add("coin", (AudioClip)Resources.Load("dzin0"));
			instance.sfxList.Add("revive", (AudioClip)Resources.Load("revive"));
				
			instance.sfxList.Add("eject0", (AudioClip)Resources.Load("eject0"));
			instance.sfxList.Add("eject1", (AudioClip)Resources.Load("hide5"));
			instance.sfxList.Add("eject2", (AudioClip)Resources.Load("shaolinEject2"));
			instance.sfxList.Add("eject3", (AudioClip)Resources.Load("nerdHide2"));
			instance.sfxList.Add("eject4", (AudioClip)Resources.Load("ninjaFih"));
			instance.sfxList.Add("eject5", (AudioClip)Resources.Load("marineEquipment1"));
			instance.sfxList.Add("eject6", (AudioClip)Resources.Load("doctorHut2"));
			instance.sfxList.Add("eject7", (AudioClip)Resources.Load("zombieEject"));
			instance.sfxList.Add("eject8", (AudioClip)Resources.Load("jump"));
			instance.sfxList.Add("eject9", (AudioClip)Resources.Load("robotEject"));
				
			instance.sfxList.Add("hide0", (AudioClip)Resources.Load("hide0"));
			instance.sfxList.Add("hide1", (AudioClip)Resources.Load("ninjaFuh"));
			instance.sfxList.Add("hide2", (AudioClip)Resources.Load("shaolinHide"));
			instance.sfxList.Add("hide3", (AudioClip)Resources.Load("nerdHide3"));
			instance.sfxList.Add("hide4", (AudioClip)Resources.Load("ninjaFuh"));
			instance.sfxList.Add("hide5", (AudioClip)Resources.Load("marineEquipment2"));
			instance.sfxList.Add("hide6", (AudioClip)Resources.Load("doctorTia2"));
			instance.sfxList.Add("hide7", (AudioClip)Resources.Load("zombieHide"));
			instance.sfxList.Add("hide8", (AudioClip)Resources.Load("hide0"));
			instance.sfxList.Add("hide9", (AudioClip)Resources.Load("robotEject2"));

			// Key numbers run from 0 to 9, but not every combination is registered (defState1-4,
			// for example, is absent), and PlaySound throws KeyNotFoundException for a name with
			// no entry.
			instance.sfxList.Add("defState1-1", (AudioClip)Resources.Load("hide5"));
			instance.sfxList.Add("defState2-1", (AudioClip)Resources.Load("ninjaFuh"));
			instance.sfxList.Add("defState3-1", (AudioClip)Resources.Load("gunRoll"));
			instance.sfxList.Add("defState1-2", (AudioClip)Resources.Load("shaolinTraining"));
			instance.sfxList.Add("defState2-2", (AudioClip)Resources.Load("shaolinTraining"));
			instance.sfxList.Add("defState1-3", (AudioClip)Resources.Load("botanTushuetsa"));
			instance.sfxList.Add("defState2-3", (AudioClip)Resources.Load("nerdNe"));
			instance.sfxList.Add("defState2-4", (AudioClip)Resources.Load("ninjaHichHach"));
			instance.sfxList.Add("defState1-6", (AudioClip)Resources.Load("shake...."));
			instance.sfxList.Add("defState2-6", (AudioClip)Resources.Load("kaplya"));
			instance.sfxList.Add("defState1-5", (AudioClip)Resources.Load("soldierTeeth1"));
			instance.sfxList.Add("defState2-5", (AudioClip)Resources.Load("soldierTeeth3"));
			instance.sfxList.Add("defState1-7", (AudioClip)Resources.Load("zombieEee"));
			instance.sfxList.Add("defState2-7", (AudioClip)Resources.Load("zombieEee2"));
			instance.sfxList.Add("defState1-8", (AudioClip)Resources.Load("svistok2"));
			instance.sfxList.Add("defState2-8", (AudioClip)Resources.Load("zombieEee2"));
			instance.sfxList.Add("defState1-9", (AudioClip)Resources.Load("mechanic"));
			instance.sfxList.Add("defState2-9", (AudioClip)Resources.Load("scan"));

			instance.sfxList.Add("dieState1-0", (AudioClip)Resources.Load("basicDies"));
			instance.sfxList.Add("dieState1-1", (AudioClip)Resources.Load("hide5"));
			instance.sfxList.Add("dieState2-1", (AudioClip)Resources.Load("shot2"));
			instance.sfxList.Add("dieState1-2", (AudioClip)Resources.Load("shaolinMusic"));
			instance.sfxList.Add("dieState2-2", (AudioClip)Resources.Load("shaolinDies"));
			instance.sfxList.Add("dieState2-3", (AudioClip)Resources.Load("nerdShake"));
			instance.sfxList.Add("dieState1-4", (AudioClip)Resources.Load("harakiri"));
			instance.sfxList.Add("dieState2-5", (AudioClip)Resources.Load("drumsMarch"));
			instance.sfxList.Add("dieState1-6", (AudioClip)Resources.Load("doctorInjection"));
			instance.sfxList.Add("dieState1-7", (AudioClip)Resources.Load("zombieEee2"));
			instance.sfxList.Add("dieState2-7", (AudioClip)Resources.Load("zombieHrust"));
			instance.sfxList.Add("dieState2-8", (AudioClip)Resources.Load("laugh"));
			instance.sfxList.Add("dieState1-9", (AudioClip)Resources.Load("beep"));
			instance.sfxList.Add("dieState2-9", (AudioClip)Resources.Load("explosion"));
			
			instance.sfxList.Add("releaseApple1-0", (AudioClip)Resources.Load("wormSnap"));
			instance.sfxList.Add("releaseApple2-0", (AudioClip)Resources.Load("wormSnap"));
			instance.sfxList.Add("releaseApple1-1", (AudioClip)Resources.Load("hide5"));
			instance.sfxList.Add("releaseApple2-1", (AudioClip)Resources.Load("shot1"));
			instance.sfxList.Add("releaseApple1-2", (AudioClip)Resources.Load("shaolinHit"));
			instance.sfxList.Add("releaseApple2-2", (AudioClip)Resources.Load("shaolinHit"));
			instance.sfxList.Add("releaseApple1-3", (AudioClip)Resources.Load("nerdLens"));
			instance.sfxList.Add("releaseApple2-4", (AudioClip)Resources.Load("swordHit"));
			instance.sfxList.Add("releaseApple1-4", (AudioClip)Resources.Load("swordOut"));
			instance.sfxList.Add("releaseApple1-5", (AudioClip)Resources.Load("marineStart1"));
			instance.sfxList.Add("releaseApple2-5", (AudioClip)Resources.Load("shotAuto"));
			instance.sfxList.Add("releaseApple2-6", (AudioClip)Resources.Load("knife"));
			instance.sfxList.Add("releaseApple1-7", (AudioClip)Resources.Load("zombieHit"));
			instance.sfxList.Add("releaseApple1-8", (AudioClip)Resources.Load("shoeHit"));
			instance.sfxList.Add("releaseApple2-8", (AudioClip)Resources.Load("knife"));
			instance.sfxList.Add("releaseApple1-9", (AudioClip)Resources.Load("charge"));
			instance.sfxList.Add("releaseApple2-9", (AudioClip)Resources.Load("discharge"));

		}
				
		return instance;
	}

	/// <summary>
	/// Runs once after Instantiate in GetInstance; fetching an incentivized ad here gives it time
	/// to be ready before the game asks to show one.
	/// </summary>
	void Start() {
		Debug.Log("GlobalManager START");
		HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		HZIncentivizedAd.Fetch();
	}

	/// <summary>
	/// Each position in the stored string is one character, and a digit above zero means that
	/// character is unlocked. With nothing saved, the default unlocks only index 0. Example: for
	/// "110000000000000", index 1 reads '1' and returns true, while index 2 reads '0' and returns
	/// false. A non-digit fails TryParse, leaves 0 and counts as locked; an index past the end of
	/// the string throws.
	/// </summary>
	public static bool IsCharacterAvailable(int charIndex) {
		string charz = ObscuredPrefs.GetString("characters");
		if (charz.Length == 0) {
			charz = "100000000000000";
		}
		int value = 0;
		int.TryParse(charz[charIndex].ToString(), out value);

		return value > 0;
	}
	
	/// <summary>
	/// Overwrites the digit at charIndex with '1' and saves the result, keeping the string's
	/// length. Example: the default string with index 3 becomes "100100000000000". Other positions
	/// are untouched, so unlocks accumulate.
	/// </summary>
	public static void makeCharacterAvailable(int charIndex) {
		string charz = ObscuredPrefs.GetString("characters");
		if (charz.Length == 0) {
			charz = "100000000000000";
		}
		charz = charz.Remove(charIndex, 1);
		charz = charz.Insert(charIndex, "1");
		ObscuredPrefs.SetString("characters", charz);
		Debug.Log("llllllll " + charz + "   " + charIndex);
	}

	/// <summary>
	/// Plays through the shared SFX source, so a new call cuts off any sound still playing there.
	/// </summary>
	public void PlaySound(string clipName) {
		PlaySound(clipName, audioSfx);
	}

	/// <summary>
	/// Assigning the clip and calling Play restarts aSource; clipName must be a key registered in
	/// GetInstance.
	/// </summary>
	public void PlaySound(string clipName, AudioSource aSource) {
		aSource.clip = sfxList[clipName];
		aSource.Play();
	}

	/// <summary>
	/// A null or empty name stops the music. Otherwise the clip is set only while nothing is
	/// playing, so asking for another track during playback leaves the current one looping; stop it
	/// first to switch tracks.
	/// </summary>
	public void PlayBgr(string clipName) {
		if ((clipName == null || clipName.Equals(string.Empty)) ) {
			audioBgr.Stop();
			return;
		}
		if (!audioBgr.isPlaying) {
			audioBgr.clip = sfxList[clipName];
			audioBgr.loop = true;
			audioBgr.Play();
		}
	}

	public static void GoToRate() {
		Application.OpenURL("market://details?id=" + ANDROID_PACKAGE_NAME);
	}

	/// <summary>
	/// Returns the major iOS version from the OS string. Example: "iPhone OS 9.3.2" loses its
	/// prefix to become "9.3.2", the dot sits at index 1, and "9" parses to 9. With no dot, or a
	/// dot at index 0, only the first character is parsed, and text that isn't a number makes
	/// TryParse return 0.
	/// </summary>
	public static float GetIOSVersion() {
		float value = -1;
		String val = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
		int dot = val.IndexOf('.');
		float.TryParse(dot > 0 ? val.Substring(0, dot) : val.Substring(0, 1), out value);
		return value;
	}

	/// <summary>
	/// Runs the load on this instance's coroutine runner, so the instance's GameObject must be
	/// active.
	/// </summary>
	public void PerformTransition(string sceneName) {
		StartCoroutine(LoadScene(sceneName));
	}

	private IEnumerator LoadScene(string sceneName) {
		// The 0.2 second delay keeps the current scene running briefly before the synchronous
		// LoadScene replaces it.
		yield return new WaitForSeconds(0.2f);
		UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
	}

	/// <summary>
	/// Turns the current frame into two full-screen UI images under transitionCanvas. The first
	/// image keeps only the right half of the screen and the second only the left; each has the
	/// other half made transparent, so together they show the whole frame.
	/// </summary>
	private IEnumerator PerformTransitionCoroutine() {
		// ReadPixels must run after rendering has finished, or it captures an incomplete frame.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

		Color color = Color.clear;
		// Clears columns 0 to width/2 - 1; for a width of 1080, that is x from 0 to 539.
		for (int y = 0; y < Screen.height; ++y) {
			for (int x = 0; x < Screen.width/2; ++x) {
				tex.SetPixel(x, y, color);
			}
		}
		// SetPixel changes only the CPU copy; Apply uploads it so the sprite shows the cleared
		// half.
		tex.Apply();

		GameObject go = new GameObject("Screenshot");
		RectTransform rectTransform = go.AddComponent<RectTransform>();
		Debug.Log("ttt");
		Debug.Log("ttddt" + rectTransform);
		UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();
		image.sprite = Sprite.Create(tex, new Rect(0, 0, Screen.width, Screen.height), Vector2.zero);

		rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		// A zero pivot places the image by its lower-left corner, which matches the origin
		// ReadPixels used for the texture.
		rectTransform.pivot = Vector2.zero;
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.SetParent(transitionCanvas.transform);
		// SetParent keeps world transforms by default, which can alter localScale to offset the
		// canvas scale; resetting it keeps the image at one texture pixel per unit.
		rectTransform.localScale = Vector3.one;

		// Reads the same frame again, because the coroutine has not yielded since the first read.
		tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

		color = Color.clear;
		for (int y = 0; y < Screen.height; ++y) {
			// Clears columns from width/2 to the right edge, leaving only the left half visible.
			for (int x = Screen.width/2; x < Screen.width; ++x) {
				tex.SetPixel(x, y, color);
			}
		}
		tex.Apply();
	
		go = new GameObject("Screenshot");
		rectTransform = go.AddComponent<RectTransform>();
		image = go.AddComponent<UnityEngine.UI.Image>();
		image.sprite = Sprite.Create(tex, new Rect(0, 0, Screen.width, Screen.height), Vector2.zero);

		rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		rectTransform.pivot = Vector2.zero;

		Debug.Log("SSSsss!!! " + rectTransform.localScale);

		go.layer = LayerMask.NameToLayer("UI");
		go.transform.SetParent(transitionCanvas.transform);
		Debug.Log("screen size: " + Screen.width + "  " + Screen.height + ", anchors: " + rectTransform.anchorMin + "  " + rectTransform.anchorMax + ", sizeDelta: " + rectTransform.sizeDelta + "     rect: " + rectTransform.rect + "  CANVAS pixelRect: " + transitionCanvas.pixelRect + "   TEXTURE: " + tex.width + "  " + tex.height);
		Debug.Log("SSS??? " + rectTransform.localScale);
		rectTransform.localScale = Vector3.one;
	}

	public void animateScreenPartsAway() {

	}


	/// <summary>
	/// Starts loading sceneName in the background but holds activation: Unity stops the load at 0.9
	/// progress until allowSceneActivation on loadSceneOperation is set to true.
	/// </summary>
	public void PreloadScene(string sceneName) {
		loadSceneOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		loadSceneOperation.allowSceneActivation = false;
	}

}
