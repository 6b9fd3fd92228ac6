/*
 * Eases the camera toward mainCharacter plus the offsets on each physics step, and does nothing
 * while no character is set.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

    public GameObject mainCharacter;
    public bool follow;

	public float lagY;
    public float offsetX;
    public float offsetY;

	// Use this for initialization
	void Start () {
        // Overrides inspector values for lagY and offsetX, while offsetY keeps its inspector
        // value.
        lagY = 25f;
        offsetX = 0f;
	}
	
	void FixedUpdate () {
		
        if(this.mainCharacter == null) {
            return;
        }

	    // Each step closes 1/15 of the x gap and 1/lagY of the y gap, scaled by Time.timeScale, so
	    // a 30-unit x gap moves 2 units.
	    this.transform.position = new Vector3(
            this.transform.position.x + (this.mainCharacter.transform.position.x + this.offsetX - this.transform.position.x) / 15 * Time.timeScale, 
            this.transform.position.y + (this.mainCharacter.transform.position.y + this.offsetY - this.transform.position.y) / this.lagY * Time.timeScale, 
            this.transform.position.z
        );
	}
}
