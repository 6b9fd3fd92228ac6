using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A menu whose children slide in to their places and out of the screen. buttons keeps each
/// child's place as the menu first wakes.
/// </summary>
public class MenuAnimated : MonoBehaviour {

	public Dictionary<GameObject, Vector3> buttons;
	public GameObject userObject;

	private float slideTime = 0.5f;

	void Awake() {
		buttons = new Dictionary<GameObject, Vector3>();
		for (int i = 0; i < transform.childCount; i++) {
			buttons[transform.GetChild(i).gameObject] = transform.GetChild(i).position;
		}
	}

	public void ShowButtons() {
		foreach (KeyValuePair<GameObject, Vector3> button in buttons) {
			LeanTween.cancel(button.Key);
			button.Key.transform.position = button.Value - new Vector3(Screen.width, 0, 0);
			LeanTween.moveX(button.Key, button.Value.x, slideTime).setEase(LeanTweenType.easeOutBack);
		}
	}

	public void HideButtons() {
		foreach (KeyValuePair<GameObject, Vector3> button in buttons) {
			LeanTween.cancel(button.Key);
			LeanTween.moveX(button.Key, button.Value.x + Screen.width, slideTime).setEase(LeanTweenType.easeInQuad);
		}
	}
}
