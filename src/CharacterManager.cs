/*
 * Lays out one preview per character on a horizontal ring, turns the ring by drag or by a random
 * roulette spin, and treats the preview with the lowest z as the selection. Update turns the ring
 * by wheelSpeed, decays the speed by dragCoef, reselects the front preview and nudges the speed
 * toward slot-aligned angles. In roulette mode input is ignored and, once the spin dies out,
 * HandleRandomCharacter unlocks or rejects the result. While spinnerRing exists, during a
 * purchase, Update does nothing until PurchaserCallback, OnSelectChar or OnBack removes it.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour {

	public GameObject button;
	public GameObject buttonBuy;
	public GameObject panel;

	public Text wormsTitle;
    float scaleUnselected  =  0.65f;
    float scaleSelected  =  0.9f;

	private GameObject spinnerRing;

	private bool isRoulette;

	private float dragCoef;

	private GameObject characterSelector;
	private GameObject selectedCharacter;
	int defCharacterIndex;

	private Vector3 prevMousePos;
	float wheelSpeed;
	private List<GameObject> characters;

	void Awake() {
		Debug.Log("character manager AWAKE");
	}

	// Use this for initialization
	void Start() {

		GlobalManager.GetInstance().PlayBgr(null);

		if(SceneManager.GetActiveScene().name == "RouletteScene") {
			isRoulette = true;
			// In the roulette scene the main button shows the unlock price instead of its usual
			// label.
			button.GetComponentInChildren<Text> ().text = GlobalManager.UNLOCK_CHAR_COST+"";
		}

		Camera.main.transparencySortMode = TransparencySortMode.Orthographic;

		Debug.Log("character manager START ");
		this.characters = new List<GameObject>();
        this.characterSelector  =  new GameObject();
        characterSelector.transform.parent  =  this.transform.parent;
		// A radius of totalChars / π gives a circumference of 2 * totalChars, so neighbours sit
		// about 2 units apart; 10 characters give radius ≈ 3.18 and 36° per slot.
		float radius = GlobalManager.totalChars / Mathf.PI;

		float startAngle = Mathf.PI / 2 ;
        int index = 0;
        // Starts at -π/2 so index 0 sits at (0, 0, -radius). The 0.02 margin keeps float drift in
        // i from adding an extra preview.
        for (float i = -startAngle; i < 2 * Mathf.PI - startAngle - 0.02f; i += 2 * Mathf.PI / GlobalManager.totalChars) {

			GameObject viewPrefab = (GameObject)Resources.Load("CharacterPreview");

			// Falls back to a second prefab when CharacterPreview cannot be loaded.
			if(!viewPrefab) {
				viewPrefab = (GameObject)Resources.Load("previewWormUndefined");
			}

            GameObject worm = Instantiate(viewPrefab);
            // Each preview is expected to hold at least two SnappingWorm and two Animator
            // children, and both get this index.
            worm.GetComponentsInChildren<SnappingWorm>()[1].charType = index;
            worm.GetComponentsInChildren<SnappingWorm>()[0].charType = index;
			worm.GetComponentsInChildren<Animator>()[1].runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("worm"+index+"Preview", typeof(RuntimeAnimatorController));
			worm.GetComponentsInChildren<Animator>()[0].runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("worm"+index+"Preview", typeof(RuntimeAnimatorController));
			worm.GetComponentsInChildren<Animator>()[0].SetTrigger("worm2");

            this.characters.Add(worm);
            worm.transform.position = new Vector3(Mathf.Cos(i) * radius, 0, Mathf.Sin(i) * radius);

            worm.transform.parent = characterSelector.transform;
            worm.transform.localScale  =  new Vector3(scaleUnselected, scaleUnselected, scaleUnselected);
            if(!GlobalManager.IsCharacterAvailable(index)) {
                HideCharacter(worm);
            }

            index++;
        }


        this.StopAnimations();

        // The saved charType is kept so OnBack can restore it, and it must be a valid index into
        // characters.
        defCharacterIndex = ObscuredPrefs.GetInt("charType");

        SelectCharacter(characters[ObscuredPrefs.GetInt("charType")]);
		// Turns the ring by the saved index times the slot angle, converted to degrees.
		this.characterSelector.transform.Rotate(new Vector3(0, (2f * Mathf.PI) / GlobalManager.totalChars * 180 / Mathf.PI * ObscuredPrefs.GetInt("charType")));


		// Pulls the camera back further as the number of characters grows.
		Camera.main.transform.position = new Vector3(0f, -0.4f, -7f - GlobalManager.totalChars / 5);

		if(SceneManager.GetActiveScene().name == "RouletteScene") {
			isRoulette = true;
			// Roulette spins decay more slowly: at 0.99 a speed of 10 is still about 9 after 10
			// frames, against about 3.5 at 0.9.
			dragCoef = 0.99f;
		} else {
			dragCoef = 0.9f;
		}
    }

    void HideCharacter(GameObject character) {
        SpriteRenderer[] renderers  =  character.GetComponentsInChildren<SpriteRenderer>();

        for(int i  =  0; i < renderers.Length; i++) {
            // Dark tint marking a locked character; ShowCharacter later tweens it back.
            renderers[i].material.color = new Color(0.1f, 0.1f, 0.15f);
        }
    }

    void ShowCharacter(GameObject character) {
        SpriteRenderer[] renderers  =  character.GetComponentsInChildren<SpriteRenderer>();

        // Ramps all renderers from black (0) to white (1) over 1.2 s.
        LeanTween.value(this.gameObject, 0f, 1f, 1.2f).setOnUpdate((float val) => {
            for(int i  =  0; i < renderers.Length; i++) {
                renderers[i].material.color  =  new Color(val, val, val);
            }
        }).setEase(LeanTweenType.easeInOutQuad);
    }

	/// <summary>
	/// Freezes both animators of every preview; SelectCharacter restarts them only for available
	/// characters.
	/// </summary>
	void StopAnimations() {
		for (int i = 0; i < GlobalManager.totalChars; i++) {
            GameObject worm = this.characters[i];

            worm.GetComponentsInChildren<Animator>()[0].speed  =  0;
            worm.GetComponentsInChildren<Animator>()[1].speed  =  0;
		}
	}

	void SelectCharacter(GameObject go) {

		// Deselecting shrinks the old preview, silences it and plays a tick, so re-selecting the
		// same preview makes no tick.
		if (this.selectedCharacter && this.selectedCharacter != go) {
			this.selectedCharacter.GetComponentsInChildren<AudioSource>()[0].Stop();
			this.selectedCharacter.GetComponentsInChildren<AudioSource>()[1].Stop();
            LeanTween.cancel(this.selectedCharacter);
                LeanTween.scale(this.selectedCharacter, new Vector3(scaleUnselected, scaleUnselected, scaleUnselected), 0.3f).setEase(LeanTweenType.easeInOutCubic);
			this.selectedCharacter.GetComponentsInChildren<Animator>()[1].enabled = false;
			this.selectedCharacter.GetComponentsInChildren<Animator>()[0].enabled = false;
			this.selectedCharacter.GetComponent<AudioSource>().Stop();
            GlobalManager.GetInstance().PlaySound("rouletteTick");
		}

		this.selectedCharacter = go;

        // Cancels any running tween on the preview before scaling, so the shrink and grow tweens
        // don't fight.
        LeanTween.cancel(go);
        LeanTween.scale(go, new Vector3(scaleSelected, scaleSelected, scaleSelected), 0.8f).setEase(LeanTweenType.easeInOutCubic);
		int index = this.characters.IndexOf(this.selectedCharacter);
		if(GlobalManager.IsCharacterAvailable(index)) {
			go.GetComponentsInChildren<Animator>()[0].enabled = true;
			go.GetComponentsInChildren<Animator>()[1].enabled = true;
			go.GetComponentsInChildren<Animator>()[0].speed  =  1;
			go.GetComponentsInChildren<Animator>()[1].speed  =  1;
			if (!this.isRoulette) {
				this.button.SetActive(true);
				this.buttonBuy.SetActive(false);
			}
		} else if (!this.isRoulette) {
			this.button.SetActive(false);
			string cost = GlobalManager.GetInstance().GetComponent<Purchaser>().GetProductCost(Purchaser.kProductIDWorm + index);
			if(cost != null) {
				this.buttonBuy.SetActive(true);
				this.buttonBuy.GetComponentInChildren<Text>().text = cost;
			}
			else {
				this.buttonBuy.SetActive(false);
			}
		}
		wormsTitle.text = GlobalManager.GetInstance().charNames [index];

	}

	/// <summary>
	/// Coroutine that plays the tick after a 0.2 s delay.
	/// </summary>
	private IEnumerator PlayTick() {
		yield return new WaitForSeconds(0.2f);
        GlobalManager.GetInstance().PlaySound("rouletteTick");
	}


    void Update() {

        // A purchase in progress freezes the ring and ignores input.
        if (this.spinnerRing != null) {
            return;
        }
        if (!this.isRoulette) {
            if (Input.touchCount > 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                    this.wheelSpeed = Input.GetTouch(0).deltaPosition.x * 0.1f;
                }
            }
            if (Input.GetMouseButtonDown(0)) {
                // Storing the press position stops the first drag frame from jumping by the whole
                // distance since the last drag.
                this.prevMousePos = Input.mousePosition;
            }
            if (Input.GetMouseButton(0)) {

                Vector3 offset = Input.mousePosition - this.prevMousePos;
                this.wheelSpeed = offset.x * 0.1f;

                this.prevMousePos = Input.mousePosition;
            }
        }

		this.characterSelector.transform.eulerAngles -= new Vector3(0, this.wheelSpeed, 0);
		wheelSpeed *= dragCoef;

		GameObject front = null;
		for(int i = 0; i < this.characterSelector.transform.childCount; i++) {
			GameObject go = this.characterSelector.transform.GetChild(i).gameObject;
			
			// Resetting world rotation keeps each preview facing the camera while its parent
			// turns.
			go.transform.eulerAngles = Vector3.zero;
			
			// The preview with the smallest z is nearest the camera and counts as the front.
			if(!front || front.transform.position.z > go.transform.position.z) {
				front = go;
			}

			float deltaZ = go.transform.position.z - Camera.main.transform.position.z;
			// Lifts previews the farther they are from the camera: with the camera at z=-9, a
			// preview at z=-3 gets y = -4.1 + 6 * 0.7 = 0.1.
			go.transform.position = new Vector3(go.transform.position.x, -4.1f + deltaZ * 0.7f, go.transform.position.z);
		}

		// Switches only when another preview is strictly nearer than the current one.
		if(front.transform.position.z < this.selectedCharacter.transform.position.z) {
			this.SelectCharacter(front);
		}

		// Slot angle in degrees (360 / totalChars), and rem is how far the ring sits past the last
		// slot boundary.
		float stepAngle = 2 * Mathf.PI / GlobalManager.totalChars * 180 / Mathf.PI;
		float rem = this.characterSelector.transform.eulerAngles.y % stepAngle;

		// Once a released spin slows below 0.5, the speed becomes a fraction of the gap to a
		// target built from rem (1/70 in roulette, 1/15 otherwise). With a 36° step, y=100 (rem
		// 28) and a positive speed, the target is 128 and the speed becomes 28/15 ≈ 1.87.
		if(Mathf.Abs(this.wheelSpeed) < 0.5f && this.wheelSpeed != 0 && Input.touchCount == 0 && !Input.GetMouseButton(0)) {
			float nextRotation = this.wheelSpeed > 0 ? this.characterSelector.transform.eulerAngles.y + rem : this.characterSelector.transform.eulerAngles.y - stepAngle + rem;
			if(this.isRoulette) {
				this.wheelSpeed = (nextRotation - this.characterSelector.transform.eulerAngles.y) / 70;
			} else {
				this.wheelSpeed = (nextRotation - this.characterSelector.transform.eulerAngles.y ) / 15;
			}
		}

		// When the ring is at rest but more than 0.5° from a boundary, it is pushed by whichever
		// side of rem is smaller. With rem 10 and step 36, the target is y+10 and the speed
		// becomes 10/15 ≈ 0.67.
		if (!this.isRoulette && wheelSpeed == 0 && Input.touchCount == 0 && !Input.GetMouseButton(0) && 
		    rem > 0.5f && (stepAngle - rem > 0.5f)) {
			float nextRotation = rem < stepAngle - rem ? this.characterSelector.transform.eulerAngles.y + rem : this.characterSelector.transform.eulerAngles.y - stepAngle + rem;
			this.wheelSpeed = (nextRotation - this.characterSelector.transform.eulerAngles.y ) / 15;
		}

		// A roulette spin counts as finished once its speed falls below 0.02; zeroing it ensures
		// the result is handled only once.
		if(this.isRoulette && Mathf.Abs(this.wheelSpeed) < 0.02f && this.wheelSpeed != 0) {
			this.wheelSpeed = 0;
            Debug.Log("HANDLE RANDOM CHAR");
			this.HandleRandomCharacter();
		}
	}

	public void RunRoulette() {
		this.panel.GetComponent<MenuAnimated>().HideButtons();
		// A negative speed of 9 to 30 degrees per frame. Setting isRoulette also makes Update
		// ignore input and stops SelectCharacter from toggling the buttons.
		this.wheelSpeed = -Random.Range(9f, 30f);
		this.isRoulette = true;

		// The unlock cost is taken from the stored coin balance when the spin starts.
		ObscuredPrefs.SetInt("coins", ObscuredPrefs.GetInt("coins") - GlobalManager.UNLOCK_CHAR_COST);		
	}

	private void HandleRandomCharacter() {
        Debug.Log($"HANDLERANDOMCHAR {this.selectedCharacter}");
        // Flips the chosen preview around Z over 1 s as the result animation.
        LeanTween.rotateZ(this.selectedCharacter, 180f, 1f);

		int index = this.characters.IndexOf(this.selectedCharacter);
		if(GlobalManager.IsCharacterAvailable(index)) {
			// A character already owned unlocks nothing, and OnBack restores the previous
			// selection.
			this.Invoke("OnBack", 2f);
		}
		else {
			GlobalManager.makeCharacterAvailable(index);

			this.ShowCharacter(this.selectedCharacter);

			this.RevealNewCharacter();
			
			// The newly unlocked character is saved as charType by OnSelectChar after the reveal.
			this.Invoke("OnSelectChar", 3f);
		}
	}

	private void RevealNewCharacter() {
		GameObject particles  =  (GameObject) Instantiate (Resources.Load ("particlesRevealCharacter2"));
		particles.transform.SetParent(this.transform.parent);
		particles.transform.localPosition = new Vector3 (0, -1.5f, -4.5f);
		float scale = 0.7f;
		particles.transform.localScale  =  new Vector3 (scale, scale, scale);
		GlobalManager.GetInstance ().PlaySound ("revealCharacter");
	}

	public void BuyCharacter() {
		this.spinnerRing = Instantiate(Resources.Load("SpinnerRing")) as GameObject;
		this.spinnerRing.transform.SetParent(this.button.transform.parent.parent);
		// Placed at the screen centre in pixel coordinates under the buttons' grandparent.
		this.spinnerRing.transform.position = new Vector2(Screen.width / 2, Screen.height / 2);
		// Subscribing before BuyWorm means the result is caught even if Purchaser reports it at
		// once.
		GlobalManager.GetInstance().GetComponent<Purchaser>().WormBoughtEvent += PurchaserCallback;
		int index = this.characters.IndexOf(this.selectedCharacter);
		GlobalManager.GetInstance().GetComponent<Purchaser>().BuyWorm(index);
	}

	public void OnSelectChar() {
		if(this.spinnerRing != null) {
			Destroy(this.spinnerRing);
		}
		ObscuredPrefs.SetInt("charType", this.characters.IndexOf(this.selectedCharacter));
		this.panel.GetComponent<MenuAnimated>().HideButtons();
		GlobalManager.GetInstance().PerformTransition("MainScene");
	}

    public void OnBack() {
		if(this.spinnerRing != null) {
			Destroy(this.spinnerRing);
		}
		// Unsubscribes in case the user backs out while a purchase is pending.
		GlobalManager.GetInstance().GetComponent<Purchaser>().WormBoughtEvent -= PurchaserCallback;
		this.panel.GetComponent<MenuAnimated>().HideButtons();
        ObscuredPrefs.SetInt("charType", this.defCharacterIndex);
        GlobalManager.GetInstance().PerformTransition("MainScene");
    }

	private void PurchaserCallback(int charIndex) {
		if(this.spinnerRing != null) {
			Destroy(this.spinnerRing);
		}
		// Unsubscribes itself, so each BuyCharacter call is answered once.
		GlobalManager.GetInstance().GetComponent<Purchaser>().WormBoughtEvent -= PurchaserCallback;
		// A negative index means the purchase did not complete, so the buy button is shown again.
		if(charIndex < 0) {
			this.buttonBuy.SetActive(true);
			this.button.SetActive(false);
		}
		else {
			this.buttonBuy.SetActive(false);
			this.button.SetActive(true);
			GlobalManager.makeCharacterAvailable(charIndex);
			this.ShowCharacter(this.selectedCharacter);
			this.RevealNewCharacter();
		}
		this.panel.GetComponent<MenuAnimated>().ShowButtons();
	}
}
