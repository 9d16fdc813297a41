/*
 * Pans the camera with a one-finger drag, moving it along its local x and y opposite to the
 * finger's movement by speed units per pixel of touch delta.
 */
using UnityEngine;
public class CameraPanningScript : MonoBehaviour
{
    [SerializeField]
    float speed = 0.1f;

    // Start is called before the first frame update
    void Start()
    {

    }

    private void Update()
    {
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
            this.transform.Translate(-touchDeltaPosition.x * speed, -touchDeltaPosition.y * speed, 0);
        }
    }
}
