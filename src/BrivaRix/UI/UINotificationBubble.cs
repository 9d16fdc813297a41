/*
 * Small badge that shows itself with optional text and hides when dismissed. TileUIList drives the
 * tab bubbles; a missing text box is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrivaRix.UI
{
    public class UINotificationBubble : UIBase
    {
        public Text notificationTextBox;

        public void ShowNotication(string notificationString)
        {
            Show();

            if (notificationTextBox != null)
                notificationTextBox.text = notificationString;
        }

        public void DismissNotification()
        {
            Hide();
        }
    }
}
