/*
 * Pinch-zooms the orthographic game camera and slides the camera rig toward the player as the view
 * zooms in. Each Update tracks fingers across frames and scales myCamera by the change in finger
 * spread. It copies that size to worldUICamera, then places the parent transform and this
 * transform's local x from the zoom fraction. SyncCameras then copies the main camera onto
 * EffectCamera. ForceZoomIn tweens the view to full zoom with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.Events;

public class TouchCamera : MonoBehaviour {
    Vector2 oldTouchVector;
    float oldTouchDistance;

    [SerializeField]
    private Camera myCamera;
    [SerializeField]
    private Camera worldUICamera;
    public Camera EffectCamera;
    private NewControlsScript ncs;

    private Vector3 startingPosition;

    private static TouchCamera _instance;
    public static TouchCamera Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Update reads ncs every frame, so a NewControlsScript must be on this GameObject.
        ncs = gameObject.GetComponent<NewControlsScript>();
        startingPosition = transform.localPosition;
    }

    /// <summary>
    /// Slot 1 is non-null only while a pinch is being tracked. A null in slot 1 means the next
    /// two-finger frame only stores a fresh baseline.
    /// </summary>
    private Vector2?[] oldTouchPositions = {
        null,
        null
    };

    [SerializeField]
    private Vector3 buffer;
    [SerializeField]
    private float minZoom = 3f;
    [SerializeField]
    private float maxZoom = 8f;
    public float zoomInSteps = 0.07f;
    public float desiredZoomInSpeed = 7;

    private float zoomDuration = 1;
    private float moveSpeedOfCamera = 8;

    // Update is called once per frame
    void Update()
    {
        float zoomRange = 0f;
        float zoomPercentage = 0f;
        Vector3 characterPosition = Vector3.zero;
        if (ncs.playerScript != null)
        {
            characterPosition = ncs.playerScript.transform.position;
        }
        Vector3 offset = Vector3.zero;
        Vector3 desiredLocalPosition = Vector3.zero;

        if (Input.touchCount == 0)
        {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
        }
        else if (Input.touchCount == 1)
        {
            // A single finger clears any pinch, so a later second finger starts a fresh pinch
            // instead of comparing against stale positions.
            if (oldTouchPositions[0] == null || oldTouchPositions[1] != null)
            {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = null;
            }
        }
        else
        {
            if (oldTouchPositions[1] == null)
            {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else
            {
                Vector2[] newTouchPositions = {
                Input.GetTouch(0).position,
                Input.GetTouch(1).position
                 };
                
                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;

                // Spreading the fingers shrinks the size, which zooms in: going from 200 to 250
                // pixels apart multiplies it by 0.8, so 5 becomes 4.
                myCamera.orthographicSize *= oldTouchDistance / newTouchDistance;

                myCamera.orthographicSize = Mathf.Clamp(myCamera.orthographicSize, minZoom, maxZoom);
                worldUICamera.orthographicSize = myCamera.orthographicSize;
                
                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;

                zoomRange = myCamera.orthographicSize - minZoom;
                // Zoom fraction from 0 at minZoom to 1 at maxZoom. With the defaults, a size of
                // 5.5 gives 0.5.
                zoomPercentage = zoomRange / (maxZoom - minZoom);

                // Fully zoomed in, the rig centres on the character; fully out, it sits at the
                // origin. A character at (4, 2, 0) with fraction 0.5 gives (2, 1, 0). During a
                // pinch the rig snaps straight there.
                offset = (1f - zoomPercentage) * characterPosition;
                transform.parent.transform.position = offset;

                desiredLocalPosition = startingPosition;
                desiredLocalPosition.x = zoomPercentage * startingPosition.x;
                transform.localPosition = desiredLocalPosition;
            }
        }

        zoomRange = myCamera.orthographicSize - minZoom;
        zoomPercentage = zoomRange / (maxZoom - minZoom);
        offset = (1f - zoomPercentage) * characterPosition;
        // Outside a pinch, the rig glides toward the same target at moveSpeedOfCamera units per
        // second, so it follows player movement smoothly.
        transform.parent.transform.position = Vector3.MoveTowards(transform.parent.transform.position, offset, moveSpeedOfCamera * Time.deltaTime);

        desiredLocalPosition = startingPosition;
        // Only x scales with zoom: it is zero when fully zoomed in and the full starting x when
        // fully out. Y and z keep their starting values.
        desiredLocalPosition.x = zoomPercentage * startingPosition.x;
        transform.localPosition = desiredLocalPosition;

        SyncCameras();
    }

    private void SyncCameras()
    {
        if (EffectCamera != null)
        {
            EffectCamera.transform.position = Camera.main.transform.position;
            EffectCamera.orthographicSize = Camera.main.orthographicSize;
        }
    }

    public void ForceZoomIn(UnityAction onComplete = null)
    {
        // Appended tweens run one after another: the main camera shrinks over zoomDuration, then
        // the effect camera, then onComplete runs.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(Camera.main.DOOrthoSize(minZoom, zoomDuration));
        if (EffectCamera != null)
        {
            EffectCamera.transform.position = Camera.main.transform.position;
            sequence.Append(EffectCamera.DOOrthoSize(minZoom, zoomDuration));
        }
        sequence.AppendCallback(() => {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private IEnumerator ZoomInToCharacter(UnityAction onComplete = null)
    {
        // Lowers the size by zoomInSteps per second, 0.07 by default, until it reaches minZoom,
        // then calls onComplete.
        while (Camera.main.orthographicSize > minZoom)
        {
            Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, minZoom, zoomInSteps * Time.deltaTime);
            yield return null;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
