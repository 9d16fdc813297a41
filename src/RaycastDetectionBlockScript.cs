using UnityEngine;

public class RaycastDetectionBlockScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // A layer named "Cube" must exist in the project's layer settings.
        gameObject.layer = LayerMask.NameToLayer("Cube");

        Vector3 localScale = new Vector3(5.0f, 1.0f, 5.0f);
        transform.localScale = localScale;
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
