/*
 * Temporary message display. DisplayMessage shows the panel at full opacity, sets the text and
 * restarts a coroutine that waits, fades the CanvasGroup out and then hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrivaRix.UI
{
    public class UINotificationPanel : UIBase
    {
        public Text textObject;
        public float showDuration, fadeSpeed;
        public CanvasGroup canvasGroup;

        public void DisplayMessage(string message)
        {
            Show();
            textObject.text = message;
            canvasGroup.alpha = 1f;

            // The earlier message's countdown and fade are stopped, so they cannot hide this one.
            StopAllCoroutines();
            StartCoroutine(FadeDelay(showDuration));
        }

        /// <summary>
        /// The wait counts down in whole seconds, so a showDuration of 2.5 waits three seconds.
        /// Alpha then drops by fadeSpeed each frame, so 0.05 takes 20 frames; fadeSpeed must be
        /// positive for the fade to end.
        /// </summary>
        IEnumerator FadeDelay(float showDelayDuration)
        {
            while (showDelayDuration > 0)
            {
                yield return new WaitForSeconds(1);
                showDelayDuration--;
            }

            while (canvasGroup.alpha > 0)
            {
                yield return new WaitForEndOfFrame();
                canvasGroup.alpha -= fadeSpeed;
            }
            yield return null;

            Hide();
        }
    }
}
