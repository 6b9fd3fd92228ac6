using UnityEngine;

/// <summary>
/// Holds the joint reference for other code. It has no behaviour of its own.
/// </summary>
public class BranchController : MonoBehaviour {

    public HingeJoint2D joint;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
