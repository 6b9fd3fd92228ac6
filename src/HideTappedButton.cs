using UnityEngine;

/// <summary>
/// Has no behaviour; only the attached object or its name matters.
/// </summary>
public class HideTappedButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
