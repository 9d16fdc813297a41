using UnityEngine;

public class BackButtonScript : MonoBehaviour
{
    [SerializeField] GameObject gameObjectToCall;

    // Update is called once per frame
    void Update()
    {
        // Escape doubles as the Android back key. This only ever shows the target.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObjectToCall.SetActive(true);
        }
    }
}
