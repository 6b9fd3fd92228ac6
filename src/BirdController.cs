/*
 * Drives a bird that flies in beside the apple, grabs a "leg" collider while the apple is ejected,
 * carries it for a while and then lets it go. Init schedules the flight phases with Invoke and
 * sets changeVelocityHandler, which FixedUpdate calls every physics step until FlyAcrossWorms
 * clears it. A catch cancels the pending phases, makes the collider solid, pins the leg to the
 * body with a new HingeJoint2D and schedules ReleaseWorm, which removes the joint and raises
 * WormReleased. The uncaught path (MoveAway) and the caught path (ReleaseWorm) both end in
 * DestroyMe, which only deactivates the object.
 */
using UnityEngine;

public class BirdController : MonoBehaviour {

    public delegate void WormReleasedHandler();
    public event WormReleasedHandler WormReleased;

    private delegate void ChangeVelocity();

    public AppleController apple;
    public GameObject body;
    public GameObject pupils;
    public GameObject bodySprite;

    /// <summary>
    /// Lower bound for the horizontal speed set in FlyAcrossWorms.
    /// </summary>
    private float minSpeed = 3f;
    /// <summary>
    /// Steering hook run each physics step; null means FixedUpdate leaves the velocity alone.
    /// </summary>
    private ChangeVelocity changeVelocityHandler;

    private HingeJoint2D catchJoint;

	// Use this for initialization
	void Start () {
		Init();
	}

	/// <summary>
	/// Resets collider, velocities and rotation as well as the schedule. The wide 1.25 trigger
	/// radius used in flight becomes a solid 0.6 once a worm is caught.
	/// </summary>
	public void Init() {
        this.GetComponent<CircleCollider2D>().isTrigger = true;
        this.GetComponent<CircleCollider2D>().radius = 1.25f;

		// FlyToWorms steers only until FlyAcrossWorms runs 0.1 s later. MoveAway at 4.2 s is the
		// exit when nothing is caught, and catchWorm cancels it.
		this.Invoke("FlyAcrossWorms", 0.1f);
		this.Invoke("MoveAway", 4.2f);

        this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        this.body.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        this.GetComponent<Rigidbody2D>().rotation = 0f;

		this.changeVelocityHandler = FlyToWorms;
    }
	
	void FixedUpdate () {

        if(this.changeVelocityHandler != null) {
		    this.changeVelocityHandler();
        }
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.tag == "leg" && this.apple.ejected)
		{
			this.catchWorm(collider);
		}
	}

	private void catchWorm(Collider2D collider)
	{
		if (!this.apple.catched)
		{
			// CancelInvoke with no arguments drops every pending Invoke on this component, so
			// MoveAway no longer fires after a catch.
			this.CancelInvoke();
			Animator anim  =  bodySprite.GetComponent<Animator>();
			anim.SetTrigger("catch");
			pupils.SetActive(false);
			Invoke("ShowPupils", 0.2f);

			// Setting catched makes later leg contacts return early, and clearing ejected also
			// stops OnTriggerEnter2D from calling in again.
			this.apple.catched = true;
			this.apple.GetComponent<Collider2D>().enabled = false;
			this.apple.ejected = false;

			this.apple.j1.anchor = new Vector2(0, -0.7f);
			this.apple.j2.anchor = new Vector2(0, 0.7f);
			this.apple.j1.frequency = this.apple.j2.frequency = 12f;

			this.apple.GetComponent<Rigidbody2D>().drag = 0.5f;
			this.apple.GetComponent<Rigidbody2D>().angularDrag = 0.5f;

			this.GetComponent<CircleCollider2D>().isTrigger = false;
			this.GetComponent<CircleCollider2D>().radius = 0.6f;

			// The joint lives on body, not on this object, and is kept in catchJoint so
			// ReleaseWorm can destroy exactly this one.
			this.catchJoint = this.body.AddComponent<HingeJoint2D>();
			this.catchJoint.autoConfigureConnectedAnchor = false;
			this.catchJoint.connectedBody = collider.GetComponent<Rigidbody2D>();

			this.catchJoint.anchor = new Vector2(-1.4f, -0.2f);
			this.catchJoint.connectedAnchor = new Vector2(0f, 0.1f);

			this.GetComponent<Rigidbody2D>().velocity = new Vector2(5f, 2f);

			LeanTween.scale(this.apple.worm1, Vector3.one * 0.58f, 0.2f);
			LeanTween.scale(this.apple.worm2, Vector3.one * 0.58f, 0.2f);


			this.Invoke("ReleaseWorm", 6f);
			
			// Atan2 takes (dx, dy), so the angle is measured from straight up: a leg directly to
			// the right gives 90 - 90 = 0 and no torque, while a leg directly below gives 180 - 90
			// = 90 and a torque of -900.
			float angleN = Mathf.Atan2(collider.transform.position.x - this.transform.position.x, collider.transform.position.y - this.transform.position.y) * 180 / Mathf.PI - 90;

			// Results run from -270 to 90, so only values below -90 reach this branch, and they
			// become +90.
			if(Mathf.Abs(angleN) > 90f) {
				angleN = 90f;
			}

			this.body.GetComponent<Rigidbody2D>().AddTorque(-angleN * 10f);

		}
	}

	void ReleaseWorm() {
		this.apple.GetComponent<Collider2D>().enabled = true;
		this.apple.GetComponent<Rigidbody2D>().drag = 0;
		this.apple.GetComponent<Rigidbody2D>().angularDrag = 0;
		this.apple.hide();
		this.apple.j1.frequency = this.apple.j2.frequency = 12f;

		// The joint is removed before WormReleased listeners run, so the leg is already free when
		// they react.
		Destroy(this.catchJoint);
		this.WormReleased();

        this.Invoke("DestroyMe", 5f);

		Animator anim = bodySprite.GetComponent<Animator>();
		anim.SetTrigger("kar");
		pupils.SetActive(false);
		Invoke("ShowPupils", 0.35f);

		AudioSource audio = this.GetComponent<AudioSource>();
		audio.volume = 1f;
		audio.Play();

	
	}

	public void ShowPupils() {
		this.pupils.SetActive(true);
	}
    
	void MoveAway() {
		this.GetComponent<CircleCollider2D>().isTrigger = true;
		this.GetComponent<Rigidbody2D>().velocity = new Vector2(this.apple.GetComponent<Rigidbody2D>().velocity.x + 5f, 4f);

		this.Invoke("DestroyMe", 5f);
	}

	private void FlyToWorms() {
        // Proportional steering toward 2 units ahead of the apple: apple at x=10 and bird at x=4
        // gives (10 + 2 - 4) * 2 = 16.
        this.GetComponent<Rigidbody2D>().velocity = new Vector2((this.apple.transform.position.x + 2f - this.transform.position.x) * 2f, 0f);
	}

    void FlyAcrossWorms() {
		this.changeVelocityHandler = null;

        // Apple speed plus 2, but never below minSpeed: an apple at 0.5 gives 3, an apple at 6
        // gives 8.
        this.GetComponent<Rigidbody2D>().velocity = new Vector2(
            this.apple.GetComponent<Rigidbody2D>().velocity.x + 2f > this.minSpeed ? this.apple.GetComponent<Rigidbody2D>().velocity.x + 2f : this.minSpeed, 
            0f
        );
    }

    void DestroyMe() {
        this.gameObject.SetActive(false);
    }
}
