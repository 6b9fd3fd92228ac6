/*
 * Counts as touched when an "apple" or "leg" collider enters, raises CoinTouch, plays the
 * disappear animation and sound, then hides the coin after 0.5 s.
 */
using UnityEngine;

public class CoinController : MonoBehaviour {

	public delegate void CoinTouchedHandler();
	public event CoinTouchedHandler CoinTouch;

	// Use this for initialization
	void Start () {
		
	}
	
	void OnTriggerEnter2D(Collider2D collider) {
		if(collider.gameObject.tag == "apple" || collider.gameObject.tag == "leg") {
            Animator anim = GetComponentInChildren<Animator>();
			anim.SetTrigger("disappear");
			// Disabling the collider stops a second touch from counting during the animation.
			this.GetComponent<CircleCollider2D>().enabled = false;
			this.CoinTouch();
            AudioSource audio = this.GetComponent<AudioSource>();
            audio.Play();
            this.Invoke("Disable", 0.5f);
		}
	}

	void Disable() {
        Debug.Log("DISABLE");
        // Re-enabling the collider before deactivating leaves the coin ready to be activated
        // again.
        this.GetComponent<CircleCollider2D>().enabled = true;
        this.gameObject.SetActive(false);
    }
}
