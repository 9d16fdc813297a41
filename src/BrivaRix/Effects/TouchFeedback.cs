using UnityEngine;

namespace BrivaRix.Effects
{
    /// <summary>
    /// Controls Touch Feedback Visuals
    /// </summary>
    public class TouchFeedback : MonoBehaviour
    {
        /// <summary>
        /// Camera which particles are prerendered in
        /// </summary>
        public Camera particleCamera;

        /// <summary>
        /// Rect Transform where the particle system will be added onto 
        /// </summary>
        public RectTransform canvasRect;

        /// <summary>
        /// Parent of particle system
        /// </summary>
        public Transform particleParent;

        /// <summary>
        /// Actual particle system
        /// </summary>
        public GameObject particlePrefab;
        
        /// <summary>
        /// Duration the particle system should stay
        /// </summary>
        public float durationToDestroy;

        /// <summary>
        /// Updates Touch Feedback Position
        /// </summary>
        void Update()
        {
            
            // Unity also reports the first touch as mouse button 0 by default.
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 point = Vector2.zero;
                // The screen point is converted into canvasRect's local space as seen by
                // particleCamera.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, particleCamera, out point);

                CreateTouchFeedback(point);
            }
        }

        /// <summary>
        /// Instantiate particle system at desired location
        /// </summary>
        /// <param name="touchPosition">Position to spawn effect at</param>
        private void CreateTouchFeedback(Vector2 touchPosition)
        {
            GameObject feedbackObject = Instantiate(particlePrefab, Vector3.zero, Quaternion.identity);
            // SetParent keeps world values by default, so scale, rotation and position are reset
            // afterwards.
            feedbackObject.transform.SetParent(particleParent);
            feedbackObject.transform.localScale = new Vector3(1, 1, 1);
            feedbackObject.transform.localEulerAngles = Vector3.zero;
            feedbackObject.transform.localPosition = Vector3.zero;
            // The point is local to canvasRect but is applied in particleParent's space, so the
            // two must share one frame.
            feedbackObject.transform.localPosition = touchPosition;
            feedbackObject.SetActive(true);

            // The prefab must carry a FeedbackEffect, otherwise this throws.
            feedbackObject.GetComponent<FeedbackEffect>().Initialise(durationToDestroy);
        }
    }
}
