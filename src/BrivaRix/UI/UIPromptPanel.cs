/*
 * Delete confirmation. ShowPrompt stores the loader and level id. The confirm button is wired in
 * Awake and unwired in OnDestroy, and asks that loader to delete that level. ShowPrompt must run
 * before confirm is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using BrivaRix.Core;

namespace BrivaRix.UI
{
    public class UIPromptPanel : UIBase
    {
        public Button confirmButton;

        CustomLevelLoader _loader;
        string _levelId;

        /// <summary>
        /// Initialise runs before base.Awake, so either hideAfterInitialise or hideAfterAwake can
        /// hide the panel on load.
        /// </summary>
        protected override void Awake()
        {
            confirmButton.onClick.AddListener(OnConfirmSelected);
            Initialise();
            base.Awake();
        }

        public void ShowPrompt(CustomLevelLoader loader, string levelId)
        {
            Show();
            _loader = loader;
            _levelId = levelId;
        }

        void OnConfirmSelected()
        {
            _loader.DeleteLevel(_levelId);
        }

        protected override void OnDestroy()
        {
            confirmButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }
    }
}
