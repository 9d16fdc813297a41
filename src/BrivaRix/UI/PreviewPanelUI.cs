/*
 * Panel whose two button handlers either end the preview or save the level, then hide the panel.
 * Both act only when a CustomLevelManager is assigned; otherwise clicks do nothing.
 */
using UnityEngine;
using BrivaRix.Core;
using BrivaRix.Core.Level;

namespace BrivaRix.UI
{
    public class PreviewPanelUI : UIBase
    {
        public CustomLevelManager levelManager;

        /// <summary>
        /// Initialise here is UIBase's, so the panel hides at start only when hideAfterInitialise
        /// is set.
        /// </summary>
        protected override void Start()
        {
            Initialise();
        }

        public void OnEndPreviewButtonClicked()
        {
            if (levelManager != null)
            {
                levelManager.EndPreview();
                Hide();
            }
        }

        public void OnSaveLevelButtonClicked()
        {
            if (levelManager != null)
            {
                levelManager.SaveLevel();
                Hide();
            }
        }
    }
}
