/*
 * Category tab. Awake hooks the object's Button to OnTabClicked, which asks the TileUIList to
 * switch to, rebuild or toggle the list for this tab's category. TileUIList shows and hides the
 * bubble.
 */
using UnityEngine;
using BrivaRix.Utilities;
using UnityEngine.UI;

namespace BrivaRix.UI
{
    public class TabUI : UIBase
    {
        public AssetType category;
        public TileUIList assetListController;
        public UINotificationBubble notificationBubble;
        Button _button;

        /// <summary>
        /// base.Awake is not called, so hideAfterAwake has no effect on tabs.
        /// </summary>
        protected override void Awake()
        {
            _button = GetComponent<UnityEngine.UI.Button>();
            if (_button != null)
                _button.onClick.AddListener(OnTabClicked);
        }

        public void OnTabClicked()
        {
            if (assetListController != null)
            {
                assetListController.ShowAssetList((int)category);
            }
        }
    }
}
