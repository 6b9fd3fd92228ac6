using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A turning ring shown while the game waits; text may show a count.
/// </summary>
public class SpinnerRing : MonoBehaviour {

	public Text text;

	private float degreesPerSecond = 360;

	void Update() {
		transform.Rotate(new Vector3(0, 0, -degreesPerSecond * Time.deltaTime));
	}
}
