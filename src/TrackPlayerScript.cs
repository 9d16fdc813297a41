using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls text that follow the player
/// </summary>
public class TrackPlayerScript : MonoBehaviour
{
    /// <summary>
    /// Game Canvas. Used to calculate the displacement between two points
    /// </summary>
    [SerializeField]
    private Canvas canvas;

    /// <summary>
    /// Item to track
    /// </summary>
    private Transform target;

    /// <summary>
    /// Text rect that follows the player
    /// </summary>
    [SerializeField]
    private RectTransform myRectTransform;

    /// <summary>
    /// Rect Transform of Canvas. Used to calculate Displacement
    /// </summary>
    private RectTransform canvasRectTransform;

    /// <summary>
    /// Canvas Scaler of Canvas. Used to calculate Displacement
    /// </summary>
    [SerializeField]
    private CanvasScaler canvasScaler;

	// Use this for initialization
	void Start () {
        // A PlayerScript must exist when this starts, otherwise this line throws.
        target = FindObjectOfType<PlayerScript>().transform;
        canvasRectTransform = canvas.transform as RectTransform;

        // The serialized CanvasScaler is replaced by the one found on the canvas.
        canvasScaler = (canvas.gameObject.GetComponent<CanvasScaler>());

    }

    /// <summary>
    /// Constantly update position of text
    /// </summary>
    void Update()
    {
        // Unity's null check is also true once the tracked object is destroyed.
        if (canvas == null || target == null)
        {
            return;
        }

        this.myRectTransform.anchoredPosition = WorldToCanvasPosition(canvas, canvasRectTransform, canvas.worldCamera, target.transform.position);
    }

    /// <summary>
    /// Gets point displacement
    /// </summary>
    /// <param name="canvas">Main Canvas</param>
    /// <param name="canvasRect">Rect Transform of Main Canvas</param>
    /// <param name="camera">Main Camera</param>
    /// <param name="position">Position of object to track</param>
    /// <returns>Position on the canvas</returns>
    Vector2 WorldToCanvasPosition(Canvas canvas, RectTransform canvasRect, Camera camera, Vector3 position)
    {
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(camera, position);
        Vector2 movePos;

        // Screen Space Overlay canvases need a null camera for this conversion; the other render
        // modes need the canvas camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : camera, out movePos);
        return movePos;
    }
}
