using UnityEngine;

public class RaycastDetectionBlockScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // A layer named "Cube" must exist in the project's layer settings.
        gameObject.layer = LayerMask.NameToLayer("Cube");

        transform.localScale = new Vector3(5.0f, 1.0f, 5.0f);
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
