using UnityEngine;

public class CloudController : MonoBehaviour {

    public float scrollSpeed;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Repeat wraps the offset into [0, width). The mutation is on sharedMaterial, so every
		// renderer using it scrolls.
		float offset = Mathf.Repeat (scrollSpeed * -Time.time - 2, this.GetComponent<MeshRenderer>().sharedMaterial.GetTextureScale ("_MainTex").x);
		this.GetComponent<MeshRenderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(offset, 0));
	}
}
