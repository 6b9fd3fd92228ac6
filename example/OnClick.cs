using UnityEngine;

/// <summary>
/// A button's onClick as a scene wires it: the public method of the scene's manager that it runs.
/// </summary>
public class OnClick : MonoBehaviour {
	public string method;
}
