/*
 * Runs one round of a side-scrolling game: it pools platforms and coins, lays out platforms ahead
 * of the character, counts score and coins, and drives the menus, camera tweens and ads around the
 * round. Awake builds the pools and hooks each pooled object's event, Start sets up the bird,
 * saved coins and first platform, and Update adds the next platform whenever the character nears
 * the last one. CreatePlatform chains every platform to prevPlatform, the state most methods read,
 * while floor picks one of two pools and layouts. Game over leads to a timed revive offer or to
 * the game over menu, where cooldown and coin count unlock the ad and roulette buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using EZObjectPools;
using CodeStage.AntiCheat.ObscuredTypes;
using Heyzap;

public class LevelManager : MonoBehaviour {

	public GameObject buttonStartGame, buttonAd, buttonAdUnavailable, buttonRoulette, buttonRouletteUnavailable,
		buttonNoAds, message;
	public SpringJoint2D branchJoint;

	/// <summary>
	/// Gap bounds used by CreatePlatform: gapMin and gapMax drift upward per platform, while
	/// gapMinDef is the lower floor for gapMin and gapMaxDef the ceiling for gapMax.
	/// </summary>
	private float minPlatformWidth = 2, gap = 1.9f, gapMinDef = 1.9f, gapMaxDef = 7.2f,
		gapMin = 1.9f, gapMax = 2.2f;
	/// <summary>
	/// Upper bound of the random draw that decides a gap reduction once platforms reach minimum
	/// width; it starts at 4, so the first chance is 1 in 4, and grows by 6 after each reduction (1
	/// in 10, then 1 in 16).
	/// </summary>
	private int chanceToReduceGap = 4;
	/// <summary>
	/// Probability per platform, compared against Random.Range(0f, 1f), that a coin is placed over
	/// the new gap.
	/// </summary>
	private float coinChance = 0.7f;
    /// <summary>
    /// Base platform shape: platformWidth is the running base width that shrinks as the round goes
    /// on, and platformFloor1PosY is the height around which upper-row platforms are placed.
    /// </summary>
    private float platformAngle = -1, platformWidth = 16, platformHeight = 1.6f,
        platformFloor1PosY = 9;
	/// <summary>
	/// Set on the first new best score of this round so the "New high score!" message shows only
	/// once, and read again by ShowGameOverScreen.
	/// </summary>
	private bool bestScore;
	public Camera cameraMain, cameraBgr;
	public GameObject tapSign, birdPrefab, Coin, Platform0, Platform1;
	public int tipsCount;
	/// <summary>
	/// Tells the rewarded-ad listener set in Start whether a completed ad should revive the
	/// character or grant coins; only ShowAdForRevive sets it.
	/// </summary>
	private bool showingAdForRevive;
	/// <summary>
	/// X position of the last bird or last floor change; GenerateBird only runs when the character
	/// is more than 40 units past it.
	/// </summary>
	private float lastBirdAppearancePos;
	/// <summary>
	/// distance holds the rounded character x last seen, so the bird roll in Update happens once
	/// per whole unit moved; floor is 0 for the ground row and above 0 after a worm release.
	/// </summary>
	private int distance, secondsToUnlockAd, floor;
	private GameObject bird, spinnerRing;
	private EZObjectPool coinsPool, platformsPool0, platformsPool1;
	Dictionary<string, AudioClip> sfx;
	public GameObject gameOverMenu, inGameMenu, preGameMenu, settingsMenu, infoMenu, reviveMenu;
	public int score;
	public static int coins;
	public Text scoreText, coinText, bestScoreText;
	public GameObject character;
    public Canvas canvas;

	void Awake(){
		
		// Pools are created with fixed sizes (5 coins, 7 of each platform kind), and the loops
		// below subscribe only to the objects present now.
		coinsPool = EZObjectPool.CreateObjectPool (Coin, "coins", 5, false, true, false);
		platformsPool0 = EZObjectPool.CreateObjectPool (Platform0, "platforms0", 7, false, true, false);
		platformsPool1 = EZObjectPool.CreateObjectPool (Platform1, "platforms1", 7, false, true, false);

		// Each pooled platform reports a touch through PlatformCollision, so score rises through
		// NewPlatformTouched regardless of which pool the platform came from.
		foreach (GameObject platform in platformsPool0.ObjectList) {
			platform.GetComponent<PlatformController> ().PlatformCollision += NewPlatformTouched;
		}
		foreach (GameObject platform in platformsPool1.ObjectList) {
			platform.GetComponent<PlatformController> ().PlatformCollision += NewPlatformTouched;
		}
		foreach (GameObject coin in coinsPool.ObjectList) {
			coin.GetComponent<CoinController> ().CoinTouch += CoinTouched;
		}

        GlobalManager.canvas = canvas;
        canvas.sortingOrder = -1;

        //if char exists and is child of globalobj
        if (GlobalManager.GetInstance().character && GlobalManager.GetInstance().character.transform.parent == GlobalManager.GetInstance().transform)
        {
            //remove child since we don't need it anymore
            GlobalManager.GetInstance().character.transform.SetParent(null);
            GlobalManager.GetInstance().character = null;
        }
        
	}

	void Start () {
		
		FlurryAgent.Instance.logEvent ("start new game");
		GlobalManager.GetInstance ().PlayBgr ("bgr0");
		// The bird is made once per scene and kept inactive; GenerateBird reactivates and
		// repositions this one instance.
		bird = Instantiate (Resources.Load ("Bird")) as GameObject;
		bird.GetComponent<AudioSource> ().Stop ();
		bird.SetActive (false);
		bird.GetComponent<BirdController> ().WormReleased += WormReleased;
		bird.GetComponent<BirdController> ().apple = character.GetComponent<AppleController> ();
		// Coins are loaded from saved prefs here and written back on every change by UpdateCoins.
		coins = ObscuredPrefs.GetInt ("coins");
		CreatePlatform ();
		gameOverMenu.gameObject.SetActive (false);
		inGameMenu.SetActive (false);
		// Only after the tutorial is done does the pre-game menu show, with both character
		// animators given the same "Start" controller chosen by the character's charType.
		if (ObscuredPrefs.GetInt ("tutorialFinished") == 1) {
			preGameMenu.SetActive (true);
			character.GetComponentsInChildren<Animator> () [1].runtimeAnimatorController = Resources.Load ("worm" + character.GetComponent<AppleController> ().charType + "Start", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
			character.GetComponentsInChildren<Animator> () [0].runtimeAnimatorController = Resources.Load ("worm" + character.GetComponent<AppleController> ().charType + "Start", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
			character.GetComponentsInChildren<Animator> () [0].SetTrigger ("worm2");
		}
		// These start values (main size 3, background size 4, offsetX 1) equal the starting values
		// of the tweens in MenuHideShow, so the zoom-out begins without a jump.
		cameraBgr.orthographicSize = 4;
		cameraMain.orthographicSize = 3;
		cameraMain.GetComponent<CameraManager> ().offsetX = 1;
		cameraMain.transform.position = new Vector3 (character.transform.position.x + cameraMain.GetComponent<CameraManager>().offsetX,
			character.transform.position.y, transform.position.z);
		coinText.text = "" + coins;
		coinText.transform.parent.GetComponentInChildren<Text> ().text = coinText.text;
		// A completed rewarded ad either revives the character, when ShowAdForRevive set the flag,
		// or adds AD_REWARD coins; the flag is cleared before Revive so a later ad pays coins.
		HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag){
			if (adState.Equals ("incentivized_result_complete")) {

                UnityEngine.Debug.Log("INCENTIVISED RESULT COMPLETE");
				if (showingAdForRevive) {
					showingAdForRevive = false;
					Revive ();
				} else {
					GlobalManager.GetInstance ().PlaySound ("coin", coinText.GetComponent<AudioSource> ());
					coins += GlobalManager.AD_REWARD;
					UpdateCoins ();
				}
			}
		};
		HZIncentivizedAd.SetDisplayListener (listener);
	}

	public void StartGame(){
		// Starting is refused until the tutorial is marked finished, which ShowGameOverScreen does
		// at the end of the first round.
		if (ObscuredPrefs.GetInt ("tutorialFinished") != 1) {
			return;
		}
		buttonStartGame.SetActive (false);
		//start game initial sequence

		Invoke ("MenuHideShow", 0.5f);
		preGameMenu.GetComponent<MenuAnimated> ().HideButtons ();

		Animator wormAnim = character.GetComponent<AppleController>().snappingWorm.GetComponent<Animator> ();
		wormAnim.SetTrigger ("Snap");

		Invoke ("enlargeBranchMass", 5f);
	}

	/// <summary>
	/// Lengthens the spring joint to 8 and drops the reference, so the next call would fail on a
	/// null field; it is meant to run once per StartGame.
	/// </summary>
	void enlargeBranchMass(){
		branchJoint.distance = 8;
		branchJoint = null;
	}

	public void MenuHideShow(){
		// Four 3-second tweens zoom the main camera from size 3 to 5, shift its offsetX from 1 to
		// 4 and offsetY from 0 to 1, and widen the background camera from 4 to 5.
		LeanTween.value (cameraMain.gameObject, 3, 5, 3).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraMain.orthographicSize = val;});
		//move camera further
		LeanTween.value (cameraMain.gameObject, 1, 4, 3).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraMain.GetComponent<CameraManager>().offsetX = val;});
		//lower camera
		LeanTween.value (cameraMain.gameObject, 0, 1, 3).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraMain.GetComponent<CameraManager>().offsetY = val;});
		LeanTween.value (cameraBgr.gameObject, 4, 5, 3).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraBgr.orthographicSize = val;});
		preGameMenu.SetActive (false);
		inGameMenu.SetActive (true);
	}

	/// <summary>
	/// Places one platform after prevPlatform and makes it the new prevPlatform. Width and gap get
	/// random variation, then the running base width shrinks by 0.2 and the gap bounds grow, so the
	/// course gets harder per platform. The random width cuts apply to this platform only, because
	/// platformWidth is restored from _currentWidth afterwards.
	/// </summary>
	void CreatePlatform(){
		
		float _currentWidth = platformWidth;
		// Random.Range(0, 5) returns 0 to 4, so this branch is a 1 in 5 chance, cutting 3 to 8
		// units from this platform's width.
		if (Random.Range (0, 5) == 1 && score > 1) {
			//round platform 20% chance
			if (ObscuredPrefs.GetInt ("tutorialFinished") != 0) {
				platformWidth -= Random.Range (3f, 8f);
			}
		}
		if (platformWidth < minPlatformWidth) {
			platformWidth = minPlatformWidth;
		}
		gap = Random.Range (gapMin, gapMax); 
		// Early in a round, gaps above the midpoint are shortened; with gapMin 1.9 and gapMax 2.2
		// a gap of 2.1 is above 2.05 and becomes 1.47, then is raised back to gapMin below.
		if (score < 5 && gap > (gapMax + gapMin) / 2) {
			gap *= 0.7f;
		}
		// After score 6, a 1 in 7 chance gives a much narrower platform with half the gap.
		if (Random.Range (0, 7) == 1 && score > 6) {
			platformWidth -= Random.Range (5f, 9f);
			gap *= 0.5f;
		}

		GameObject platform;
		EZObjectPool usedPool;
		if (floor == 0) {
			usedPool = platformsPool0;
		} else {
			usedPool = platformsPool1;
		}
		// If the pool has no free object, nothing is placed and prevPlatform stays as it was, so
		// Update will try again next frame.
		if (usedPool.TryGetNextObject (Vector3.zero, Quaternion.identity, out platform)) {
			//create platform
			PlatformController pc = platform.GetComponent<PlatformController> ();
			pc.width = platformWidth + Random.Range (-4f, 4f);
			pc.height = platformHeight;
			// Upper-row platforms have shorter gaps, half width and 0.5 less height.
			if (floor > 0) {
				gap *= 0.6f;
				pc.width *= 0.5f;
				pc.height -= 0.5f;
			}
			if (gap < gapMin) {
				gap = gapMin;
			}
			if (pc.width <= minPlatformWidth) {
				pc.width = minPlatformWidth + Random.Range (0,3f);
			}
			pc.apple = character;

			//rotate platform and position it
			platform.transform.Rotate(new Vector3(0,0,platformAngle));
			// With no active previous platform, as after Revive deactivates the ground pool, the
			// new one starts 6 units ahead of the character at height 0.
			if (!prevPlatform || !prevPlatform.isActiveAndEnabled) {
				platform.transform.position = new Vector3 (character.transform.position.x + 6, 0,
					character.transform.position.z);
			} else {
				// Edges are chained by half widths plus half heights: prev at x 10 with width 16,
				// height 1.6, a gap of 2 and a new width of 14 gives 10 + 8 + 0.8 + 2 + 7 + 0.8 =
				// 28.6.
				platform.transform.position = new Vector2 (prevPlatform.transform.position.x + prevPlatform.width / 2 +
					prevPlatform.height / 2 + gap + pc.width / 2 + pc.height / 2,
					prevPlatform.transform.position.y);
			}
			// Upper-row platforms reuse the same x but a random height within 1.5 of
			// platformFloor1PosY, reading prevPlatform even if it was just deactivated by
			// WormReleased.
			if (floor > 0) {
				platform.transform.position = new Vector2 (prevPlatform.transform.position.x + prevPlatform.width / 2 +
					prevPlatform.height / 2 + gap + pc.width / 2 + pc.height / 2,
					platformFloor1PosY + Random.Range(-1.5f,1.5f));
			}

			//generate coin
			if (prevPlatform && Random.Range (0f, 1f) <= coinChance && !character.GetComponent<AppleController> ().catched
				&& ObscuredPrefs.GetInt("tutorialFinished") != 0) {
				GenerateCoin ();
			}
			platformWidth = _currentWidth;

			// Difficulty only ramps while the character is free; each platform adds 0.1 to gapMin
			// and 0.2 to gapMax, with gapMax held at 7.2.
			if (!character.GetComponent<AppleController>().catched){
				
				Debug.Log ("create platform --- " + Time.frameCount);
				gapMin += 0.1f;
				gapMax += 0.2f;
				if (gapMax > gapMaxDef) {
					gapMax = gapMaxDef;
				}

				platformWidth -= 0.2f;
				// Once width hits its minimum the gaps can only grow, so a random cut scales
				// gapMin by 0.4 and gapMax by 0.6, with gapMin kept at or above 1.9.
				if (platformWidth < minPlatformWidth) {
					platformWidth = minPlatformWidth;
					if (Random.Range (0, chanceToReduceGap) == 1) {
						//make gap shorter to fix length
						gapMin *= 0.4f;
						gapMax *= 0.6f;
						if (gapMin < gapMinDef) {
							gapMin = gapMinDef;
						}
						chanceToReduceGap += 6;
						Debug.Log ("Reducing GAP!!!");
					}
				}
			}

			// Init runs after width, height and position are set, so it sees the final values.
			prevPlatform = platform.GetComponent<PlatformController> ();
			pc.Init();
		}
	}

	/// <summary>
	/// The most recently placed platform; CreatePlatform, GenerateCoin, GenerateBird, Update and
	/// the floor-change methods all read or move it.
	/// </summary>
	PlatformController prevPlatform;

	void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			if (HeyzapAds.OnBackPressed () == true) {
				return;
			} else {
				Application.Quit ();
			}
		}

		// While justRevived is set, no platforms, birds or floor changes are handled until the
		// character starts falling, handled further down.
		if (prevPlatform && !character.GetComponent<AppleController>().justRevived) {
			//platform is created if we're near it
			float _target = prevPlatform.transform.position.x + prevPlatform.width / 2 + prevPlatform.height / 2;
			// Distance is scaled by 100 and compared to 1.5 screen widths; on a 1080-pixel-wide
			// screen a new platform is made once the last one's far edge is within 16.2 units.
			if (((_target - character.transform.position.x) * 100 < Screen.width * 1.5) && !character.GetComponent<AppleController> ().catched) {
				CreatePlatform ();
			}
			if (distance != Mathf.Round (character.transform.position.x)) {
				distance = (int)Mathf.Round (character.transform.position.x);
				//chance for bird to appear
				if (Random.Range (0, 65) == 0 && !bird.activeSelf && prevPlatform && score > 1 && floor==0) {
					if (character.transform.position.x - lastBirdAppearancePos > 40) {
						GenerateBird ();
					}
				}
			}
			if (floor > 0) {
				//worm appears when apple falls through platform
				if (character.transform.position.y < platformFloor1PosY - 1.5f) {
					floor--;
					lastBirdAppearancePos = character.transform.position.x;
					PutPlatformUnderApple ();
					LeanTween.value (cameraMain.gameObject, 0, 1, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
						cameraMain.GetComponent<CameraManager>().offsetY = val;});
				}
			}
		}
		// A revived character gets its landing platform only once it starts to fall, which also
		// clears justRevived and restarts the bird distance.
		if (character.GetComponent<AppleController> ().justRevived) {
			if (character.GetComponent<Rigidbody2D> ().velocity.y < 0) {
				character.GetComponent<AppleController> ().justRevived = false;
				lastBirdAppearancePos = character.transform.position.x;
				PutPlatformUnderApple ();
				LeanTween.value (cameraMain.gameObject, 0, 1, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
					cameraMain.GetComponent<CameraManager>().offsetY = val;});
			}
		}
		if (Input.GetKeyUp(KeyCode.Escape)){
			if (HeyzapAds.OnBackPressed() == true)
			{
				return;
			} else {
				Application.Quit ();
			}
		}
	}

	void GenerateBird(){
		lastBirdAppearancePos = character.transform.position.x;
		bird.SetActive (true);
		bird.GetComponent<BirdController> ().Init ();
		//set bird pos
		bird.transform.position = new Vector3 (character.transform.position.x - 9, 
			prevPlatform.transform.position.y+6.5f,-0.4f);
		//bird sound
		bird.GetComponent<AudioSource>().Play();
	}

	void GenerateCoin(){
		GameObject coin;
		// The coin sits halfway across the gap after prevPlatform, 2 to 7 units above it; the
		// target lets ObjectRemoverDistance track the character.
		if (coinsPool.TryGetNextObject (new Vector3(0,0,-0.2f), Quaternion.identity, out coin)) {
			//generate coin on the gap
			coin.transform.position = new Vector3 (prevPlatform.transform.position.x + prevPlatform.width / 2 + prevPlatform.height / 2 + gap / 2,
				prevPlatform.transform.position.y + 2 + Random.Range (0f, 5f),coin.transform.position.z);
			coin.GetComponent<ObjectRemoverDistance> ().target = character;
		}
	}

	void NewPlatformTouched(){
		//platform colliders ontriiger touch with apple

		score++;
		// Each milestone event is logged once, on the platform that reaches it.
		if (score == 5) {
			FlurryAgent.Instance.logEvent ("5 reached");
		}
		if (score == 10) {
			FlurryAgent.Instance.logEvent ("10 reached");
		}
		if (score == 15) {
			FlurryAgent.Instance.logEvent ("15 reached");
		}
		if (score == 20) {
			FlurryAgent.Instance.logEvent ("20 reached");
		}
		if (score == 30) {
			FlurryAgent.Instance.logEvent ("30 reached");
		}
		if (score == 40) {
			FlurryAgent.Instance.logEvent ("40 reached");
		}
		if (score == 50) {
			FlurryAgent.Instance.logEvent ("50 reached");
		}
		scoreText.text = "" + score;
		// The Text found under scoreText's parent is given the same string and scale so both stay
		// in step.
		scoreText.transform.parent.GetComponentInChildren<Text> ().text = scoreText.text;
		// Best score is saved only after the tutorial, and the new high score message fires once
		// per round via the bestScore flag.
		if (score > ObscuredPrefs.GetInt ("bestScore") && ObscuredPrefs.GetInt ("tutorialFinished") == 1) {
			ObscuredPrefs.SetInt ("bestScore", score);
			if (bestScore == false) {
				bestScore = true;
				ShowMessage ("New high score!");
			}
		}

		//animate text
		float _size = 0.7f;
		scoreText.transform.localScale = new Vector3 (_size, _size, _size);
		scoreText.transform.parent.GetComponentInChildren<Text> ().transform.localScale = new Vector3 (_size, _size, _size);
		LeanTween.scale (scoreText.gameObject, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutElastic);
		LeanTween.scale (scoreText.transform.parent.GetComponentInChildren<Text> ().gameObject, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutElastic);
	}
		
	void CoinTouched(){
		//coin is picked
		coins++;
		UpdateCoins ();
	}

	/// <summary>
	/// Saves the coin count on every change, so coins from pickups, ads and CoinForSpeed persist at
	/// once; the text pops from scale 0.3 to 1.42.
	/// </summary>
	void UpdateCoins(){
		coinText.text = "" + coins;
		coinText.transform.parent.GetComponentInChildren<Text> ().text = coinText.text;
		ObscuredPrefs.SetInt ("coins", coins);
		//animate text
		float _size = 0.3f;
		coinText.transform.localScale = new Vector3 (_size, _size, _size);
		coinText.transform.parent.GetComponentInChildren<Text> ().transform.localScale = new Vector3 (_size, _size, _size);
		LeanTween.scale (coinText.gameObject, Vector3.one * 1.42f, 0.3f).setEase (LeanTweenType.easeOutElastic);
		LeanTween.scale (coinText.transform.parent.GetComponentInChildren<Text> ().gameObject, Vector3.one * 1.42f, 0.3f).setEase (LeanTweenType.easeOutElastic);
	}

	/// <summary>
	/// Adds one coin with sound every 0.7 seconds and never ends by itself; the caller must stop
	/// the coroutine.
	/// </summary>
	public IEnumerator CoinForSpeed(){
		for (;;) {
			yield return new WaitForSeconds (0.7f);
			CoinTouched ();
			GlobalManager.GetInstance ().PlaySound ("coin", coinText.GetComponent<AudioSource> ());
		}
	}

	public void ReportScore (long score, string leaderboardID) {
		Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
		// Social.ReportScore reports asynchronously; the callback only logs the outcome and
		// nothing is retried.
		Social.ReportScore (score, leaderboardID, success => {
			if (success){
				Debug.Log("Reported score successfully");
			} else {
				Debug.Log("Failed to report score");
			}
		});
	}

	public void ShowMessage(string text){
		message.SetActive (true);
		message.GetComponent<Text> ().text = text;
		// Placed in screen pixels at 65% width and 40% height, tilted 10 degrees; it rises by 15%
		// of the screen height, then after 0.65 seconds falls below the screen and HideMessage
		// deactivates it.
		message.transform.position = new Vector2 (Screen.width * 0.65f, Screen.height * 0.4f);
		message.transform.eulerAngles = new Vector3 (0, 0, 10);
		LeanTween.moveLocalY (message, message.transform.localPosition.y + Screen.height*0.15f, 0.25f).setEase (LeanTweenType.easeOutQuad);
		LeanTween.moveLocalY (message, -Screen.height*1.1f, 0.7f).setEase (LeanTweenType.easeInQuad).setDelay (0.65f).setOnComplete(HideMessage);
		LeanTween.rotateZ (message, 0, 0.25f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.rotateZ (message, -10, 0.5f).setEase (LeanTweenType.easeInOutQuad).setDelay (0.65f);
		GlobalManager.GetInstance().PlaySound("message");
	}

	void HideMessage(){
		message.SetActive (false);
	}
		
	/// <summary>
	/// Moves play to the upper row: floor is raised before CreatePlatform so pool 1 and its layout
	/// are used, the base width is set to 26 for this one platform and restored, and the new
	/// platform is then moved 6 right and 8 below the character.
	/// </summary>
	void WormReleased(){
		floor++;
		character.GetComponent<AppleController>().catched = false;
		float _saveWidth = platformWidth;
		platformWidth = 26;
		prevPlatform.gameObject.SetActive(false);
		CreatePlatform ();
		platformWidth = _saveWidth;
		prevPlatform.transform.position = new Vector2(character.transform.position.x+6,character.transform.position.y-8);

		LeanTween.value (cameraMain.gameObject, 1, 0, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraMain.GetComponent<CameraManager>().offsetY = val;});
	}

	public void ManageGameOver(){
		
		// Random.Range(0, 100) > 50 holds for 51 to 99, so a revive is offered 49% of the time,
		// and only once per character, with an ad ready and the cooldown passed.
		if (!character.GetComponent<AppleController> ().reviveUsed && HZIncentivizedAd.IsAvailable() && Random.Range(0,100)>50) {
			if ((System.DateTime.Now.Ticks - GlobalManager.lastAdTime.Ticks) / System.TimeSpan.TicksPerSecond > GlobalManager.SECONDS_BETWEEN_REWARDED_ADS) {
				ShowReviveMenu ();
				return;
			}
		}
		ShowGameOverScreen ();
		// Parenting the character under the global manager and storing it lets the next scene's
		// Awake find and release it.
		character.transform.SetParent (GlobalManager.GetInstance().transform);
		GlobalManager.GetInstance().character = character;
		character.transform.position += new Vector3 (0, 2, 0);

	}

	public void Revive(){
		
		// Reviving counts as showing a rewarded ad, so it restarts the ad cooldown.
		GlobalManager.lastAdTime = System.DateTime.Now;
		GlobalManager.GetInstance ().PlaySound ("revive");
		Debug.Log ("levelManager Revive");
		// Clearing ground platforms makes the next CreatePlatform start fresh ahead of the
		// character.
		foreach (GameObject platform in platformsPool0.ObjectList) {
			platform.SetActive (false);
		}
		character.GetComponent<AppleController>().Revive();
		Camera.main.GetComponent<CameraManager> ().lagY = 25;
		Camera.main.GetComponent<CameraManager> ().offsetX = 4;
		// These tweens start at the sizes ManageLose ends on (4 and 4.5) and zoom back out to 5.
		LeanTween.value (cameraMain.gameObject, 4, 5, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
			cameraMain.orthographicSize = val;});
		LeanTween.value (cameraBgr.gameObject, 4.5f, 5, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
			cameraBgr.orthographicSize = val;});
	}
		
	/// <summary>
	/// Creates a ground-row platform from a temporary base width of 26, then sets it 3 units ahead
	/// of the character at height 0; floor must already be 0 for the ground pool to be used.
	/// </summary>
	void PutPlatformUnderApple(){
		float _saveWidth = platformWidth;
		platformWidth = 26;
		CreatePlatform ();
		platformWidth = _saveWidth;
		prevPlatform.transform.position = new Vector2(character.transform.position.x+3,0);
	}

	void ShowReviveMenu(){
		reviveMenu.SetActive (true);
		reviveMenu.GetComponent<MenuAnimated> ().ShowButtons ();
		// The button wiggle waits 1.5 seconds inside AnimateButton; the spinner is made fresh each
		// time, centred in screen pixels, counting down from 3.
		StartCoroutine(AnimateButton (reviveMenu.transform.GetChild (0).gameObject));
		spinnerRing = Instantiate (Resources.Load ("SpinnerRing")) as GameObject;
		spinnerRing.transform.SetParent (reviveMenu.transform.parent);
		spinnerRing.transform.position = new Vector2(Screen.width/2,Screen.height/2);
		spinnerRing.GetComponent<SpinnerRing> ().text.gameObject.SetActive (true);
		spinnerRing.GetComponent<SpinnerRing> ().text.text = "3";
		spinnerRing.transform.localScale = Vector3.one * 1.7f;
		Debug.Log ("-------- " + spinnerRing.GetComponentInChildren<Text> ());
		// Started by name so ShowAdForRevive can stop it with StopCoroutine("ReviveOptionCount"),
		// which only stops coroutines started by name.
		StartCoroutine ("ReviveOptionCount");
	}

	/// <summary>
	/// Counts 3 to 0 once a second, then hides the buttons and after 0.2 seconds removes the
	/// spinner and shows the game over screen, about 4.2 seconds in total unless stopped.
	/// </summary>
	IEnumerator ReviveOptionCount(){
		yield return new WaitForSeconds (1f);
		spinnerRing.GetComponent<SpinnerRing> ().text.text = "2";
		yield return new WaitForSeconds (1f);
		spinnerRing.GetComponent<SpinnerRing> ().text.text = "1";
		yield return new WaitForSeconds (1f);
		spinnerRing.GetComponent<SpinnerRing> ().text.text = "0";
		yield return new WaitForSeconds (1f);
		reviveMenu.GetComponent<MenuAnimated> ().HideButtons ();
		yield return new WaitForSeconds (0.2f);
		if (spinnerRing != null) {
			Destroy (spinnerRing);
		}
		StopCoroutine ("ReviveOptionCount");
		ShowGameOverScreen ();
	}

	public void ShowAdForRevive(){
		// Ends the countdown first so it cannot open the game over screen while the ad plays;
		// Revive then comes from the ad listener set in Start.
		StopCoroutine ("ReviveOptionCount");
		if (spinnerRing != null) {
			Destroy (spinnerRing);
		}
		HZIncentivizedAd.Show ();
		showingAdForRevive = true;
		// A new rewarded ad is fetched 2 seconds later so one is ready for the next request.
		Invoke ("FetchRewardedVideo", 2);
		reviveMenu.GetComponent<MenuAnimated> ().HideButtons ();
	}
		
	/// <summary>
	/// Builds the game over menu: best score display, roulette button by coin count, marking the
	/// tutorial finished, and the ad button by cooldown.
	/// </summary>
	void ShowGameOverScreen(){
		if (ObscuredPrefs.GetInt ("tutorialFinished") != 0) {
			ReportScore (score, GlobalManager.GOOGLE_LEADERBOARD_ID);
			bestScoreText.gameObject.SetActive (true);
			bestScoreText.transform.parent.GetComponentInChildren<Text> ().gameObject.SetActive (true);
			bestScoreText.text = "Top " + ObscuredPrefs.GetInt ("bestScore");
			bestScoreText.transform.parent.GetComponentInChildren<Text> ().text = bestScoreText.text;
			// For a new best, the Text found under the parent is destroyed, and a half-transparent
			// black copy is made; reparenting bestScoreText through null moves it to the last
			// sibling, so it draws above the copy, and both pulse in a loop.
			if (bestScore) {
				Destroy (bestScoreText.transform.parent.GetComponentInChildren<Text> ().gameObject);
				bestScoreText.color = Color.yellow;
				bestScoreText.transform.eulerAngles = new Vector3 (0, 0, 7);
				bestScoreText.text = "Best score!";
				ObscuredPrefs.SetInt ("bestScore",score);
				bestScoreText.transform.position += new Vector3 (0,-100,0);
				GameObject shadow = GameObject.Instantiate(bestScoreText.gameObject);
				shadow.transform.SetParent(bestScoreText.transform.parent);
				shadow.transform.localScale = Vector3.one;
				shadow.GetComponent<Text>().color = new Color(0,0,0,0.5f);
				shadow.transform.position = bestScoreText.transform.position;
				LeanTween.scale(shadow,Vector3.one*1.3f,0.3f).setLoopPingPong().setEase(LeanTweenType.easeOutBack);
				bestScoreText.transform.SetParent(null);
				bestScoreText.transform.SetParent(shadow.transform.parent);
				bestScoreText.transform.position = shadow.transform.position-new Vector3(0,0,1);
				bestScoreText.transform.localScale = Vector3.one;
				LeanTween.scale(bestScoreText.gameObject,Vector3.one*1.2f,0.3f).setLoopPingPong().setEase(LeanTweenType.easeOutBack);
				LeanTween.moveY(shadow,shadow.transform.position.y-6,0.3f).setLoopPingPong().setEase(LeanTweenType.easeOutBack);
			}
		} else if (ObscuredPrefs.GetInt ("tutorialFinished") == 0){
			bestScoreText.gameObject.SetActive (false);
			bestScoreText.transform.parent.GetComponentInChildren<Text> ().gameObject.SetActive (false);
		}

		gameOverMenu.gameObject.SetActive (true);

		// The roulette needs UNLOCK_CHAR_COST coins; otherwise the locked button shows progress,
		// e.g. 40 coins against a cost of 100 reads "40/100".
		if (coins < GlobalManager.UNLOCK_CHAR_COST) {
			buttonRoulette.SetActive (false);
			buttonRouletteUnavailable.SetActive (true);
			buttonRouletteUnavailable.GetComponentInChildren<Text> ().text = "" + coins + "/"+GlobalManager.UNLOCK_CHAR_COST;
		} else {
			buttonRoulette.SetActive (true);
			buttonRouletteUnavailable.SetActive (false);
			StartCoroutine(AnimateButtonRoulette (buttonRoulette));
		}

		// Set after the tutorial check above, so the first round's game over still shows the
		// tutorial layout.
		if (ObscuredPrefs.GetInt ("tutorialFinished") != 1) {
			ObscuredPrefs.SetInt ("tutorialFinished", 1);
		}

		//unlock ad after time
		if (HZIncentivizedAd.IsAvailable()) {
			// The cooldown is judged on the elapsed seconds as a long, since the remaining count
			// overflows an int while no ad has been shown yet.
			long elapsedSeconds = (System.DateTime.Now.Ticks - GlobalManager.lastAdTime.Ticks) / System.TimeSpan.TicksPerSecond;
			secondsToUnlockAd = (int) (GlobalManager.SECONDS_BETWEEN_REWARDED_ADS - elapsedSeconds);
			if (elapsedSeconds >= GlobalManager.SECONDS_BETWEEN_REWARDED_ADS) {
				buttonAd.SetActive (true);
				buttonAdUnavailable.SetActive (false);
				StartCoroutine (AnimateButton (buttonAd));
			} else {
				buttonAdUnavailable.SetActive (true);
				buttonAd.SetActive (false);
				buttonAdUnavailable.GetComponentInChildren<Text> ().text = "";
				// Started by name so unlockAdAfterTime can stop itself with StopCoroutine.
				StartCoroutine ("unlockAdAfterTime");
			}
		} else {
			buttonAd.SetActive (false);
			buttonAdUnavailable.SetActive (false);
		}
	}

	/// <summary>
	/// Counts down once a second, decrementing before display: 125 becomes 124, shown as minutes 2
	/// and seconds 4, "02:04". At zero or below it swaps in the live ad button and stops itself.
	/// </summary>
	IEnumerator unlockAdAfterTime(){
		for (;;) {
			secondsToUnlockAd--;
			int minutes = Mathf.FloorToInt (secondsToUnlockAd / 60);  
			int seconds = secondsToUnlockAd - minutes * 60;
			string secondsString = seconds < 10 ? "0" + seconds.ToString () : seconds.ToString ();
			buttonAdUnavailable.GetComponentInChildren<Text> ().text = "0" + minutes + ":" + secondsString;
			if (secondsToUnlockAd <= 0) {
				buttonAd.SetActive (true);
				StartCoroutine (AnimateButton (buttonAd));
				buttonAdUnavailable.SetActive (false);
				StopCoroutine ("unlockAdAfterTime");
			}
			yield return new WaitForSeconds (1);
		}
	}
		

	public void ShowTapText(){
		tapSign.SetActive (true);
		tipsCount++;
	}

	public void HideTapText(){
		tapSign.SetActive (false);
	}

	/// <summary>
	/// gamesCount is read before it is raised, so with ads not removed an interstitial shows when
	/// the stored count is 1, 5, 9 and so on, every fourth restart.
	/// </summary>
	public void LaunchRestart(){
		gameOverMenu.GetComponent<MenuAnimated> ().HideButtons ();
		int _plays = ObscuredPrefs.GetInt ("gamesCount");
		ObscuredPrefs.SetInt ("gamesCount", _plays+1);
		ObscuredPrefs.SetInt ("gamesAfterLastRewardedAd", ObscuredPrefs.GetInt ("gamesAfterLastRewardedAd") + 1);
		if (!ObscuredPrefs.GetBool ("no_ads") && (_plays + 3)%4 == 0 && _plays > 0) {
			HZInterstitialAd.Show ();
		}
		GlobalManager.GetInstance ().PerformTransition ("MainScene");
	}

	IEnumerator AnimateButton (GameObject button){
		yield return new WaitForSeconds(1.5f);
		// The pivot's offset from centre gives the wiggle direction: a pivot of (1, 0.5) gives (1,
		// 0), a 10-unit ping-pong to the right; a centred pivot gives no animation.
		Vector2 dir = button.GetComponent<RectTransform>().pivot    - new Vector2(0.5f, 0.5f);
		if (dir != Vector2.zero) {
			dir = dir.normalized;
			LeanTween.cancel(button);
			LeanTween.moveLocalX(button,button.transform.localPosition.x + 10 * (dir.x),  0.25f).setEase(LeanTweenType.easeOutBack).setLoopPingPong();
		}
	}

	IEnumerator AnimateButtonRoulette (GameObject button){
		yield return new WaitForSeconds(1f);
		LeanTween.cancel(button);
		LeanTween.scale(button,Vector3.one*1.18f,  0.25f).setEase(LeanTweenType.easeOutBack).setLoopPingPong();
	}

	public void OnCharacterSelect(){
		preGameMenu.GetComponent<MenuAnimated> ().HideButtons ();
		GlobalManager.GetInstance ().PerformTransition ("CharSelectionScene");
	}

	public void OnRoulette(){
		GlobalManager.GetInstance ().PerformTransition ("RouletteScene");
	}

	public void OnButtonUnavailable(){
		Vector2 dir = buttonRouletteUnavailable.GetComponent<RectTransform>().pivot  - new Vector2(0.5f, 0.5f);
		if (dir != Vector2.zero) {
			dir = dir.normalized;
			LeanTween.cancel(buttonRouletteUnavailable);
			// The original position comes from MenuAnimated.buttons, keyed by the available
			// roulette button; the locked button is nudged 10 units and returned after 0.25
			// seconds.
			Vector3 _orig = buttonRoulette.GetComponentInParent<MenuAnimated>().buttons[buttonRoulette];
			LeanTween.moveX(buttonRouletteUnavailable,_orig.x + 10*(dir.x), 0.25f).setEase(LeanTweenType.easeOutBack);
			LeanTween.moveX(buttonRouletteUnavailable,_orig.x, 0.25f).setEase(LeanTweenType.easeOutBack).setDelay(0.25f);
		}
	}

	public void OnButtonUnavailableAd(){
		Vector2 dir = buttonAdUnavailable.GetComponent<RectTransform>().pivot  - new Vector2(0.5f, 0.5f);
		if (dir != Vector2.zero) {
			dir = dir.normalized;
			LeanTween.cancel(buttonAdUnavailable);
			// Same nudge as OnButtonUnavailable, using the stored position of the available ad
			// button.
			Vector3 _orig = buttonAd.GetComponentInParent<MenuAnimated>().buttons[buttonAd];
			LeanTween.moveX(buttonAdUnavailable,_orig.x + 10*(dir.x), 0.25f).setEase(LeanTweenType.easeOutBack);
			LeanTween.moveX(buttonAdUnavailable,_orig.x, 0.25f).setEase(LeanTweenType.easeOutBack).setDelay(0.25f);
		}
	}

	public void OnBack(){
		gameOverMenu.gameObject.SetActive (true);
		gameOverMenu.GetComponent<MenuAnimated> ().ShowButtons ();
		StartCoroutine (DisableGameObject (settingsMenu, 0.5f));
		StartCoroutine (DisableGameObject (infoMenu, 0.5f));
		LeanTween.scale (infoMenu.GetComponent<MenuAnimated> ().userObject, Vector3.zero, 0.5f).setEase (LeanTweenType.easeInOutQuad);
		// Returning here restarts the looping button animations, and the roulette scale is reset
		// first so the pulse starts from 1.
		if (buttonRoulette.activeSelf) {
			buttonRoulette.transform.localScale = Vector3.one;
			StartCoroutine (AnimateButtonRoulette (buttonRoulette));
		}
		if (buttonAd.activeSelf) {
			StartCoroutine (AnimateButton (buttonAd));
		}
	}

	public void OnSettings(){
		settingsMenu.SetActive (true);
		settingsMenu.GetComponent<MenuAnimated> ().ShowButtons ();
		StartCoroutine (DisableGameObject (gameOverMenu, 0.5f));
		GameObject _mute = settingsMenu.GetComponent<MenuAnimated>().userObject;
		// Toggling twice leaves the volume where it was (for volumes of 0 or 1) while setting the
		// icon animation's wrap mode to match it.
		OnMute (_mute);
		OnMute (_mute);
		if (ObscuredPrefs.GetBool ("no_ads")) {
			buttonNoAds.SetActive (false);
		} else {
			buttonNoAds.SetActive (true);
		}
	}

	public void OnShare(){
		// Uses Android's ACTION_SEND intent with plain text, wrapped in a chooser and started from
		// Unity's current activity; this only works on Android.
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Rolly Worms - very addicting game I'd like to share with you: https://play.google.com/store/apps/details?id=com.example.rollyworms");
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser",intentObject, "Share");
		currentActivity.Call ("startActivity", chooser);
	}

	public void OnRate(){
		GlobalManager.GoToRate ();
	}

	public void OnFb(){
		Application.OpenURL("https://www.facebook.com/examplegames");
	}

	/// <summary>
	/// Treats volume 1 as unmuted: muting sets volume 0 and lets the animation end once, and any
	/// other volume is reset to 1 with the animation looping again.
	/// </summary>
	public void OnMute(GameObject go){
		Animation _anim = go.GetComponent<Animation> ();
		if (AudioListener.volume == 1){
			AudioListener.volume = 0;
			_anim.wrapMode = WrapMode.Once;
		} else {
			AudioListener.volume = 1;
			_anim.wrapMode = WrapMode.Loop;
			_anim.Play ();
		}
	}

	public void OnRestorePurchases(){
		GlobalManager.GetInstance ().GetComponent<Purchaser> ().RestorePurchases ();
	}

	public void OnInfo(){
		infoMenu.SetActive (true);
		infoMenu.GetComponent<MenuAnimated> ().ShowButtons ();
		StartCoroutine (DisableGameObject (settingsMenu, 0.5f));
		// The info panel content grows from zero scale, the reverse of the shrink in OnBack.
		infoMenu.GetComponent<MenuAnimated> ().userObject.transform.localScale = Vector3.zero;
		LeanTween.scale (infoMenu.GetComponent<MenuAnimated> ().userObject, Vector3.one, 0.5f).setEase (LeanTweenType.easeInOutQuad);
	}

	public void OnNoAds(){
		GlobalManager.GetInstance ().GetComponent<Purchaser> ().BuyNoAds ();
	}

	/// <summary>
	/// Opens the mail client through a mailto URI with a fixed subject.
	/// </summary>
	public void MailTo () {
		Application.OpenURL("mailto:support@games.example?subject=Apple Escape&body=");
	}

	IEnumerator DisableGameObject (GameObject go, float time){
		yield return new WaitForSeconds (time);
		go.SetActive (false);
	}
		
	/// <summary>
	/// Zooms in over 1 second: main camera 5 to 4, background 5 to 4.5, and offsetY from its
	/// current value to 0; Revive starts from these sizes.
	/// </summary>
	public void ManageLose (){

		LeanTween.value (cameraMain.gameObject, 5, 4, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
			cameraMain.orthographicSize = val;});
		LeanTween.value (cameraBgr.gameObject, 5, 4.5f, 1).setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
			cameraBgr.orthographicSize = val;});
		LeanTween.value (cameraMain.gameObject, cameraMain.GetComponent<CameraManager>().offsetY, 0, 1).
		setEase(LeanTweenType.easeInOutQuad).setOnUpdate((float val)=>{
				cameraMain.GetComponent<CameraManager>().offsetY = val;});
	}

	//ad management

	public void ShowRewardedAd(){
		// Resets the games-since-ad counter and restarts the cooldown even when no ad is available
		// to show.
		ObscuredPrefs.SetInt ("gamesAfterLastRewardedAd", 0);
		GlobalManager.lastAdTime = System.DateTime.Now;
		if (HZIncentivizedAd.IsAvailable ()) {
			HZIncentivizedAd.Show ();
		} 
		Invoke ("FetchRewardedVideo", 2);
	}
	void FetchRewardedVideo(){
		HZIncentivizedAd.Fetch ();
	}

	//social
	public void OnLeaderboard(){
		Social.ShowLeaderboardUI ();
		Debug.Log ("showing LEADERBOARD andr");
	}

	void OnGUI () {
	}

	void OnApplicationPause(bool pause){
		if (pause) {
			FlurryAgent.Instance.onEndSession ();
		} else {
			// Recomputed from the wall clock on resume so the unlock countdown reflects time spent
			// paused; the analytics session ends on pause and restarts here.
			secondsToUnlockAd = (int) (GlobalManager.SECONDS_BETWEEN_REWARDED_ADS - (System.DateTime.Now.Ticks - GlobalManager.lastAdTime.Ticks) / System.TimeSpan.TicksPerSecond);
			FlurryAgent.Instance.onStartSession (GlobalManager.flurryKey);
		}
	}

	void OnApplicationQuit(){
		FlurryAgent.Instance.onEndSession ();
	}

}
