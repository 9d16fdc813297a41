using UnityEngine;

public class ArrowsUIScript : MonoBehaviour
{
    [SerializeField]
    GameObject leftArrow, rightArrow, downArrow, upArrow;

    // Start is called before the first frame update
    void Start()
    {
        // All four arrows start hidden, and nothing in this class shows them again.
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        downArrow.SetActive(false);
        upArrow.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
