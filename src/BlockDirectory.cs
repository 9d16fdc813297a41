using UnityEngine;

public class BlockDirectory : MonoBehaviour
{
    [SerializeField]
    GameObject[][] prefabDirectory;
    string[] prefabMasterName;


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
