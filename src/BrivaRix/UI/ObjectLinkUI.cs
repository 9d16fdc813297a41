using UnityEngine;
using UnityEngine.UI;

namespace BrivaRix.UI
{
    public class ObjectLinkUI : UIBase
    {
        public GameObject objectPosition;
        public Canvas canvas;
        public Text linkString;
        private Vector2 _localPoint;

        /// <summary>
        /// Places this element over the linked object: project its world position to screen space,
        /// then into the parent rect's local space, where the anchored position lies, using the UI
        /// canvas camera.
        /// </summary>
        public void UpdateLinkValue(int linkId, Camera worldCamera, Camera uiCamera)
        {
            // The canvas must use the same camera that is passed to the conversion below, or the
            // computed position would not line up.
            canvas.worldCamera = uiCamera;
            Vector2 screenPoint = worldCamera.WorldToScreenPoint(objectPosition.transform.position);
            RectTransform mTransform = gameObject.GetComponent<RectTransform>();

            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)mTransform.parent, screenPoint, uiCamera, out _localPoint);
            mTransform.anchoredPosition = new Vector3(_localPoint.x, _localPoint.y, 0f);

            UpdateValue(linkId);
        }
        public void UpdateValue(int linkId)
        {
            linkString.text = linkId.ToString();
        }
    }
}
