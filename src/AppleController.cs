using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The apple with the two worms inside. A press pushes the worms out as legs and a release pulls
/// them back; a bird may carry it by a leg. Falling off the platforms ends the round.
/// </summary>
public class AppleController : MonoBehaviour {

	public GameObject worm1, worm2;
	public SpringJoint2D j1, j2;
	public GameObject snappingWorm;
	public LevelManager levelManager;
	public int charType;
	public bool ejected, catched, justRevived, reviveUsed;

	// Below this height the apple has fallen past the lowest floor, whose platforms stand at y 0.
	private float loseHeight = -5;
	private float hiddenDistance = 0.3f, ejectedDistance = 0.9f;
	private bool dead, carried;

	void Awake() {
		charType = ObscuredPrefs.GetInt("charType");
	}

	void Start() {
		// StartGame is ignored in the tutorial round, so the apple starts it itself.
		if (ObscuredPrefs.GetInt("tutorialFinished") != 1) {
			Invoke("StartTutorial", 0.5f);
		}
	}

	void StartTutorial() {
		snappingWorm.GetComponent<Animator>().SetTrigger("Snap");
		levelManager.MenuHideShow();
		levelManager.ShowTapText();
	}

	void Update() {
		if (dead) {
			return;
		}
		// The bird sets catched and WormReleased clears it; coins come while it is set.
		if (catched != carried) {
			carried = catched;
			if (carried) {
				levelManager.StartCoroutine("CoinForSpeed");
			} else {
				levelManager.StopCoroutine("CoinForSpeed");
			}
		}
		if (transform.position.y < loseHeight) {
			dead = true;
			levelManager.ManageLose();
			levelManager.Invoke("ManageGameOver", 1f);
			return;
		}
		if (!levelManager.inGameMenu.activeSelf || catched) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			Eject();
		} else if (Input.GetMouseButtonUp(0) && ejected) {
			hide();
		}
	}

	void Eject() {
		ejected = true;
		j1.distance = j2.distance = ejectedDistance;
		GlobalManager.GetInstance().PlaySound("eject" + charType);
		if (levelManager.tapSign.activeSelf) {
			levelManager.HideTapText();
		}
	}

	public void hide() {
		ejected = false;
		j1.distance = j2.distance = hiddenDistance;
		GlobalManager.GetInstance().PlaySound("hide" + charType);
	}

	/// <summary>
	/// Alive again and thrown up; LevelManager puts a platform under the apple once it falls.
	/// </summary>
	public void Revive() {
		dead = false;
		reviveUsed = true;
		justRevived = true;
		transform.position = new Vector3(transform.position.x, 2, transform.position.z);
		GetComponent<Rigidbody2D>().velocity = new Vector2(0, 8);
	}
}
