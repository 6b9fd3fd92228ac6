using UnityEngine;

public class CloudController : MonoBehaviour {

    public float scrollSpeed;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Repeat with a negative length wraps the offset into (-width, 0]. The mutation is on
		// sharedMaterial, so every renderer using it scrolls.
		float offset = Mathf.Repeat (scrollSpeed * -Time.time - 2, -this.GetComponent<MeshRenderer>().sharedMaterial.GetTextureScale ("_MainTex").x);
		this.GetComponent<MeshRenderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(offset, 0));
	}
}
