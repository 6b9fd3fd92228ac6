using UnityEngine;

/// <summary>
/// Holds the game-over buttons for other code. It has no behaviour of its own.
/// </summary>
public class GameOverPanel : MonoBehaviour {

	public GameObject buttonReplay;
	public GameObject buttonAd;
	public GameObject buttonChart;
	public GameObject buttonBuyChar;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
