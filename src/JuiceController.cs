/*
 * Removes a particle effect's object once its ParticleSystem stops being alive, so spawned effects
 * clean themselves up.
 */
using UnityEngine;
using System.Collections;
public class JuiceController : MonoBehaviour {

	void Start() {
		StartCoroutine("DestroyMe");
	}

	private IEnumerator DestroyMe() {
		// Wait until particle finished playing
		ParticleSystem ps = GetComponent<ParticleSystem>();
		yield return new WaitWhile(ps.IsAlive);
		Destroy(gameObject);
	}
}
