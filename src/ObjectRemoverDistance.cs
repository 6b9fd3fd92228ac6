using UnityEngine;

/// <summary>
/// Deactivates its object once the target has gone far past it, which hands a pooled object back.
/// </summary>
public class ObjectRemoverDistance : MonoBehaviour {

	public GameObject target;

	private float removeDistance = 20;

	void Update() {
		if (target && target.transform.position.x - transform.position.x > removeDistance) {
			gameObject.SetActive(false);
		}
	}
}
