/*
 * SetupUI shows the panel and stores a level configuration with a callback. The Yes button hands
 * that configuration to the callback, or does nothing if none was set; the panel stays open.
 */
using BrivaRix.Core.Level;
using UnityEngine;
using UnityEngine.Events;

namespace BrivaRix.UI
{
    public class UIErrorPanel : UIBase
    {
        UnityAction<LevelConfiguration> _onYesClicked = null;
        LevelConfiguration _levelConfig = null;
        public void SetupUI(LevelConfiguration levelConfig, UnityAction<LevelConfiguration> onYesClicked)
        {
            Show();
            _levelConfig = levelConfig;
            _onYesClicked = onYesClicked;
        }

        public void OnYesButtonClicked()
        {
            if (_onYesClicked != null)
                _onYesClicked(_levelConfig);
        }
    }
}
