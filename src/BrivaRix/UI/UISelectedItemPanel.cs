using UnityEngine;
using UnityEngine.UI;
using BrivaRix.Core;
using BrivaRix.UI;

namespace BrivaRix.UI
{
    /// <summary>
    /// Shows the selected item's icon inside a fixed box, shrinking one side to keep the icon's
    /// aspect ratio.
    /// </summary>
    public class UISelectedItemPanel : UIBase
    {
        public Image panelImage;
        public GameObject rotateButton;
        private float _width;
        private float _height;

        /// <summary>
        /// The starting size is kept as the box every icon is fitted into.
        /// </summary>
        protected override void Awake ()
        {
            _width = panelImage.rectTransform.sizeDelta.x;
            _height = panelImage.rectTransform.sizeDelta.y;
            rotateButton.SetActive (false);
        }

        public void UpdatePanelSprite (Sprite icon, bool canRotate = false)
        {
            // Resetting first stops each new icon from shrinking the size left by the last one.
            ResetSize ();

            rotateButton.SetActive (canRotate);

            // With a null icon the size is still reset, but the previous sprite stays.
            if (icon != null) {
                Vector2 imageSize = new Vector2 (icon.rect.width, icon.rect.height);

                // scale the image to fit the original size while keeping its aspect ratio
                if (imageSize.x > imageSize.y) {
                    // E.g. a 200x100 sprite in an 80x80 box gives a ratio of 0.5 and a size of
                    // 80x40. A square sprite takes the else branch with a ratio of 1.
                    float ratio = imageSize.y / imageSize.x;
                    panelImage.rectTransform.sizeDelta = new Vector2 (panelImage.rectTransform.sizeDelta.x, panelImage.rectTransform.sizeDelta.y * ratio);
                } else {
                    float ratio = imageSize.x / imageSize.y;
                    panelImage.rectTransform.sizeDelta = new Vector2 (panelImage.rectTransform.sizeDelta.x * ratio, panelImage.rectTransform.sizeDelta.y);
                }

                panelImage.sprite = icon;
            }
        }

        private void ResetSize ()
        {
            panelImage.rectTransform.sizeDelta = new Vector2 (_width, _height);
        }
    }
}
