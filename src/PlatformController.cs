using UnityEngine;

/// <summary>
/// A pooled platform. It tells LevelManager once per Init that the apple reached it, and goes back
/// to its pool (inactive) once it lies far behind the apple.
/// </summary>
public class PlatformController : MonoBehaviour {

	public delegate void PlatformCollisionHandler();
	public event PlatformCollisionHandler PlatformCollision;

	public float width, height;
	public GameObject apple;

	private float removeDistance = 20;
	private bool touched;

	/// <summary>
	/// The collider spans width + height, the length that LevelManager's spacing gives the platform.
	/// </summary>
	public void Init() {
		GetComponent<BoxCollider2D>().size = new Vector2(width + height, height);
		touched = false;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if (!touched && collision.gameObject == apple) {
			touched = true;
			PlatformCollision();
		}
	}

	void Update() {
		if (apple.transform.position.x - (transform.position.x + (width + height) / 2) > removeDistance) {
			gameObject.SetActive(false);
		}
	}
}
