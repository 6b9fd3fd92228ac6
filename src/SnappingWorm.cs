using UnityEngine;

/// <summary>
/// A worm of a character preview or of the apple; charType is the character it shows.
/// </summary>
public class SnappingWorm : MonoBehaviour {

	public int charType;
}
