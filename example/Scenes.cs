/*
 * Builds in code the objects the scripts expect. RegisterPrefabs makes the templates and registers
 * them by name with Resources. BuildMainScene and BuildCharacterScene make the scenes that Setup
 * registers with Host. Every object comes from Make, which adds the listed parts in order, parents
 * the object and places it locally; Ui, Button, Label and Menu build UI shapes on top of it. The
 * builders then copy references into the public fields of GlobalManager, AppleController,
 * LevelManager, CharacterManager and others. BuildMainScene reads Bird, Coin and the platforms
 * back from Resources under the names RegisterPrefabs gave them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part that the editor would hold: the prefabs under Resources and the three scenes,
/// each object with the parts and fields its scripts read.
/// </summary>
public static class Scenes {
	public static readonly string[] CharNames = { "Basic", "Ninja", "Shaolin", "Nerd", "Samurai", "Marine", "Doctor", "Zombie", "Sport", "Robot" };

	/// <summary>Forgets everything, registers the prefabs and scenes and loads MainScene.</summary>
	public static void Setup() {
		Host.Reset();
		// The prefabs go in before any scene is loaded, because BuildMainScene takes Bird, Coin
		// and both platforms from Resources by name.
		Host.Build(RegisterPrefabs);
		Host.RegisterScene("MainScene", BuildMainScene);
		Host.RegisterScene("CharSelectionScene", () => BuildCharacterScene(false));
		Host.RegisterScene("RouletteScene", () => BuildCharacterScene(true));
		Host.LoadScene("MainScene");
	}

	/// <summary>
	/// Parts are added in the order given. The callers rely on that order when they take the first
	/// and second of two same-type parts with GetComponents, as with the GlobalManager's
	/// AudioSources and the apple's SpringJoint2Ds. A null parent leaves the object at the scene
	/// root.
	/// </summary>
	static GameObject Make(string name, GameObject parent, float x, float y, params Type[] parts) {
		GameObject go = new GameObject(name);
		foreach (Type part in parts) {
			go.AddComponent(part);
		}
		// worldPositionStays is false, so the next line's position is relative to the parent, or
		// in world coordinates for a root object.
		go.transform.SetParent(parent == null ? null : parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// The active flag lets a UI object start hidden, as inGameMenu, tapSign and the message do.
	/// </summary>
	static GameObject Ui(string name, GameObject parent, float x, float y, bool active = true) {
		GameObject go = Make(name, parent, x, y, typeof(RectTransform));
		go.SetActive(active);
		return go;
	}

	/// <summary>A button that runs the manager's method, with a label child; a pivot off the centre lets it shake.</summary>
	static GameObject Button(string name, GameObject parent, float x, float y, string method, float pivotX = 0.5f) {
		GameObject go = Ui(name, parent, x, y);
		go.AddComponent<Image>();
		// OnClick holds only the name of the manager method.
		go.AddComponent<OnClick>().method = method;
		((RectTransform)go.transform).pivot = new Vector2(pivotX, 0.5f);
		// The label sits at the button's centre.
		Ui("Text", go, 0, 0).AddComponent<Text>();
		return go;
	}

	/// <summary>A text whose parent's first Text is its shadow.</summary>
	static Text Label(string name, GameObject parent, float x, float y) {
		// The holder takes the place x, y. The shadow is made first, so it is the holder's first
		// Text and is drawn under the text, 2 right and 2 down from it.
		GameObject holder = Ui(name + "Holder", parent, x, y);
		Ui("Shadow", holder, 2, -2).AddComponent<Text>();
		return Ui(name, holder, 0, 0).AddComponent<Text>();
	}

	static GameObject Menu(string name, GameObject parent, bool active) {
		GameObject go = Ui(name, parent, 0, 0, active);
		go.AddComponent<MenuAnimated>();
		return go;
	}

	static void RegisterPrefabs() {
		// The two AudioSources are split by order: the first becomes the sound-effect source and
		// the second the background one.
		GameObject global = Make("GlobalManager", null, 0, 0, typeof(GlobalManager), typeof(AudioSource), typeof(AudioSource), typeof(Purchaser));
		GlobalManager gm = global.GetComponent<GlobalManager>();
		gm.audioSfx = global.GetComponents<AudioSource>()[0];
		gm.audioBgr = global.GetComponents<AudioSource>()[1];
		gm.charNames = CharNames;
		Resources.Register("GlobalManager", global);

		// The bird's parts nest as body, then bodySprite, then pupils, each at its parent's
		// origin, and BirdController gets all three by field.
		GameObject bird = Make("Bird", null, 0, 0, typeof(BirdController), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(AudioSource));
		bird.GetComponent<AudioSource>().clip = new AudioClip { name = "birdWings" };
		BirdController bc = bird.GetComponent<BirdController>();
		bc.body = Make("body", bird, 0, 0, typeof(Rigidbody2D));
		bc.bodySprite = Make("bodySprite", bc.body, 0, 0, typeof(SpriteRenderer), typeof(Animator));
		bc.pupils = Make("pupils", bc.bodySprite, 0, 0, typeof(SpriteRenderer));
		Resources.Register("Bird", bird);

		GameObject coin = Make("Coin", null, 0, 0, typeof(CoinController), typeof(CircleCollider2D), typeof(AudioSource), typeof(ObjectRemoverDistance));
		// The coin is tagged, and its collider is a trigger, so it stops nothing and raises
		// trigger events instead.
		coin.tag = "coin";
		coin.GetComponent<CircleCollider2D>().isTrigger = true;
		coin.GetComponent<AudioSource>().clip = new AudioClip { name = "coinPick" };
		Make("coinSprite", coin, 0, 0, typeof(SpriteRenderer), typeof(Animator));
		Resources.Register("Coin", coin);

		// Two platform templates, Platform0 and Platform1, each with a collider that
		// PlatformController.Init resizes; BuildMainScene loads them under the same names.
		for (int floor = 0; floor < 2; floor++) {
			Resources.Register("Platform" + floor, Make("Platform" + floor, null, 0, 0, typeof(PlatformController), typeof(BoxCollider2D), typeof(SpriteRenderer)));
		}

		GameObject spinner = Make("SpinnerRing", null, 0, 0, typeof(RectTransform), typeof(Image), typeof(SpinnerRing));
		// The count text starts inactive under the ring, and SpinnerRing holds it as text.
		spinner.GetComponent<SpinnerRing>().text = Ui("Count", spinner, 0, 0, false).AddComponent<Text>();
		Resources.Register("SpinnerRing", spinner);

		GameObject preview = Make("CharacterPreview", null, 0, 0, typeof(AudioSource));
		// i runs over 1 and 2, giving worm1 and worm2, each a SnappingWorm with its own Animator,
		// AudioSource and sprite.
		for (int i = 1; i <= 2; i++) {
			Make("worm" + i, preview, 0, 0, typeof(SnappingWorm), typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer));
		}
		Resources.Register("CharacterPreview", preview);

		GameObject particles = Make("particlesRevealCharacter2", null, 0, 0, typeof(ParticleSystem), typeof(JuiceController));
		particles.GetComponent<ParticleSystem>().duration = 1.5f;
		Resources.Register("particlesRevealCharacter2", particles);
	}

	static void BuildMainScene() {
		// The apple carries two SpringJoint2Ds: j1 for worm1 and j2 for worm2.
		GameObject apple = Make("Apple", null, 0, 1, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AppleController), typeof(SpringJoint2D), typeof(SpringJoint2D));
		apple.tag = "apple";
		AppleController ac = apple.GetComponent<AppleController>();
		// The worms sit 0.3 to either side of the apple's centre and 0.4 below it; both are tagged
		// leg.
		ac.worm1 = Make("worm1", apple, -0.3f, -0.4f, typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D), typeof(Rigidbody2D));
		ac.worm2 = Make("worm2", apple, 0.3f, -0.4f, typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D), typeof(Rigidbody2D));
		ac.worm1.tag = ac.worm2.tag = "leg";
		ac.j1 = apple.GetComponents<SpringJoint2D>()[0];
		ac.j2 = apple.GetComponents<SpringJoint2D>()[1];
		// 0.3 equals AppleController's hiddenDistance, so the legs start pulled in. Eject sets the
		// distance to 0.9, and hide sets it back to 0.3.
		ac.j1.distance = ac.j2.distance = 0.3f;
		ac.j1.connectedBody = ac.worm1.GetComponent<Rigidbody2D>();
		ac.j2.connectedBody = ac.worm2.GetComponent<Rigidbody2D>();

		// The branch at (-1, 4) gives its HingeJoint2D to BranchController and its SpringJoint2D
		// to LevelManager as branchJoint.
		GameObject branch = Make("Branch", null, -1, 4, typeof(BranchController), typeof(SpringJoint2D), typeof(HingeJoint2D));
		branch.GetComponent<BranchController>().joint = branch.GetComponent<HingeJoint2D>();
		// The snapping worm hangs 0.5 right of and 1 below the branch, at world (-0.5, 3); the
		// apple's tutorial triggers its Snap animation.
		ac.snappingWorm = Make("SnappingWorm", branch, 0.5f, -1, typeof(SnappingWorm), typeof(Animator), typeof(SpriteRenderer));

		GameObject cameraMain = Make("Main Camera", null, 0, 0, typeof(Camera), typeof(CameraManager), typeof(AudioSource));
		cameraMain.tag = "MainCamera";
		// The camera stands 10 units in front of the z 0 plane where the game objects lie. Its
		// MainCamera tag lets Camera.main find it, and it follows the apple.
		cameraMain.transform.position = new Vector3(0, 0, -10);
		cameraMain.GetComponent<CameraManager>().mainCharacter = apple;
		cameraMain.GetComponent<CameraManager>().follow = true;
		GameObject cameraBgr = Make("Background Camera", null, 0, 0, typeof(Camera));
		Make("Cloud", null, 0, 3, typeof(MeshRenderer), typeof(CloudController)).GetComponent<CloudController>().scrollSpeed = 0.02f;

		GameObject canvas = Make("Canvas", null, 0, 0, typeof(RectTransform), typeof(Canvas));
		// Screen width and height are read once, when the scene is built, and every UI place below
		// is in those pixels. For example, on a 1080 by 1920 screen the start button sits at (540,
		// 960) and the score at (540, 1820).
		float w = Screen.width, h = Screen.height;
		// Of the menus, only gameOverMenu starts active; inGameMenu, preGameMenu, settingsMenu,
		// infoMenu and reviveMenu start hidden.
		GameObject preGameMenu = Menu("preGameMenu", canvas, false);
		GameObject startGame = Button("buttonStartGame", preGameMenu, w / 2, h / 2, "StartGame");
		Button("buttonCharacters", preGameMenu, w / 2, h / 3, "OnCharacterSelect");
		GameObject inGameMenu = Ui("inGameMenu", canvas, 0, 0, false);
		Text scoreText = Label("scoreText", inGameMenu, w / 2, h - 100);
		Text coinText = Label("coinText", inGameMenu, w - 150, h - 100);
		coinText.gameObject.AddComponent<AudioSource>();
		// tapSign starts hidden. The apple's tutorial asks LevelManager to show it, and Eject asks
		// for it to be hidden.
		GameObject tapSign = Ui("tapSign", inGameMenu, w / 2, h / 3, false);
		GameObject gameOverMenu = Menu("gameOverMenu", canvas, true);
		Button("buttonReplay", gameOverMenu, w / 2, h / 2, "LaunchRestart");
		// Each ad button and its unavailable twin share one place 300 left of centre, and each
		// roulette button and its twin share one place 300 right of centre. LevelManager holds all
		// four.
		GameObject buttonAd = Button("buttonAd", gameOverMenu, w / 2 - 300, h / 3, "ShowRewardedAd", 1);
		GameObject buttonAdUnavailable = Button("buttonAdUnavailable", gameOverMenu, w / 2 - 300, h / 3, "OnButtonUnavailableAd", 1);
		GameObject buttonRoulette = Button("buttonRoulette", gameOverMenu, w / 2 + 300, h / 3, "OnRoulette", 0);
		GameObject buttonRouletteUnavailable = Button("buttonRouletteUnavailable", gameOverMenu, w / 2 + 300, h / 3, "OnButtonUnavailable", 0);
		Text bestScoreText = Label("bestScoreText", gameOverMenu, w / 2, h - 250);
		// The settings and back buttons sit in the top-left corner, 100 pixels in from the left
		// and top edges.
		Button("buttonSettings", gameOverMenu, 100, h - 100, "OnSettings");
		Button("buttonShare", gameOverMenu, w / 2 - 300, h / 6, "OnShare");
		Button("buttonRate", gameOverMenu, w / 2, h / 6, "OnRate");
		Button("buttonChart", gameOverMenu, w / 2 + 300, h / 6, "OnLeaderboard");
		GameObject settingsMenu = Menu("settingsMenu", canvas, false);
		GameObject mute = Button("buttonMute", settingsMenu, w / 2, h / 2, "OnMute");
		// The mute button is the settings menu's userObject and gets an Animation.
		settingsMenu.GetComponent<MenuAnimated>().userObject = mute;
		mute.AddComponent<Animation>();
		GameObject buttonNoAds = Button("buttonNoAds", settingsMenu, w / 2, h / 3, "OnNoAds");
		Button("buttonRestore", settingsMenu, w / 2, h / 4, "OnRestorePurchases");
		Button("buttonInfo", settingsMenu, w / 2, h / 5, "OnInfo");
		Button("buttonBack", settingsMenu, 100, h - 100, "OnBack");
		GameObject infoMenu = Menu("infoMenu", canvas, false);
		infoMenu.GetComponent<MenuAnimated>().userObject = Ui("infoPanel", infoMenu, w / 2, h / 2);
		Button("buttonMail", infoMenu, w / 2 - 150, h / 4, "MailTo");
		Button("buttonFb", infoMenu, w / 2 + 150, h / 4, "OnFb");
		Button("buttonBack", infoMenu, 100, h - 100, "OnBack");
		GameObject reviveMenu = Menu("reviveMenu", canvas, false);
		Button("buttonRevive", reviveMenu, w / 2, h / 3, "ShowAdForRevive", 0);
		// The message text hangs from the canvas itself, outside every menu, and starts hidden.
		GameObject message = Ui("message", canvas, 0, 0, false);
		message.AddComponent<Text>();

		// LevelManager is built last, once every object it references exists. The apple gets it
		// here because AppleController's Start and Update call it.
		LevelManager lm = Make("LevelManager", null, 0, 0, typeof(LevelManager)).GetComponent<LevelManager>();
		ac.levelManager = lm;
		lm.buttonStartGame = startGame;
		lm.buttonAd = buttonAd;
		lm.buttonAdUnavailable = buttonAdUnavailable;
		lm.buttonRoulette = buttonRoulette;
		lm.buttonRouletteUnavailable = buttonRouletteUnavailable;
		lm.buttonNoAds = buttonNoAds;
		lm.message = message;
		// The branch's SpringJoint2D, not its hinge, becomes branchJoint.
		lm.branchJoint = branch.GetComponent<SpringJoint2D>();
		lm.cameraMain = cameraMain.GetComponent<Camera>();
		lm.cameraBgr = cameraBgr.GetComponent<Camera>();
		lm.tapSign = tapSign;
		// The templates come back from Resources under the names RegisterPrefabs used, cast to
		// GameObject.
		lm.birdPrefab = (GameObject)Resources.Load("Bird");
		lm.Coin = (GameObject)Resources.Load("Coin");
		lm.Platform0 = (GameObject)Resources.Load("Platform0");
		lm.Platform1 = (GameObject)Resources.Load("Platform1");
		lm.gameOverMenu = gameOverMenu;
		lm.inGameMenu = inGameMenu;
		lm.preGameMenu = preGameMenu;
		lm.settingsMenu = settingsMenu;
		lm.infoMenu = infoMenu;
		lm.reviveMenu = reviveMenu;
		lm.scoreText = scoreText;
		lm.coinText = coinText;
		lm.bestScoreText = bestScoreText;
		lm.character = apple;
		lm.canvas = canvas.GetComponent<Canvas>();
	}

	/// <summary>CharSelectionScene and RouletteScene hold the same objects; the roulette's button spins and its Buy starts hidden.</summary>
	static void BuildCharacterScene(bool roulette) {
		// Each character scene has its own tagged camera and a CharacterManager under World.
		Make("Main Camera", null, 0, 0, typeof(Camera)).tag = "MainCamera";
		GameObject world = Make("World", null, 0, 0);
		CharacterManager cm = Make("CharacterManager", world, 0, 0, typeof(CharacterManager)).GetComponent<CharacterManager>();
		GameObject canvas = Make("Canvas", null, 0, 0, typeof(RectTransform), typeof(Canvas));
		cm.panel = Menu("panel", canvas, true);
		// The main button runs RunRoulette in the roulette and OnSelectChar in the selection
		// scene. buttonBuy stands at the same place, at the centre 150 pixels up, and is active
		// only in the selection scene.
		cm.button = Button("button", cm.panel, Screen.width / 2, 150, roulette ? "RunRoulette" : "OnSelectChar");
		cm.buttonBuy = Button("buttonBuy", cm.panel, Screen.width / 2, 150, "BuyCharacter");
		cm.buttonBuy.SetActive(!roulette);
		Button("buttonBack", cm.panel, 100, Screen.height - 100, "OnBack");
		// The title is a shadowed label on the canvas, outside the panel whose children
		// MenuAnimated slides.
		cm.wormsTitle = Label("wormsTitle", canvas, Screen.width / 2, Screen.height - 100);
	}
}
