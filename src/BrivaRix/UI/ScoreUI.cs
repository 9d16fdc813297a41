/*
 * End-of-level score display. Initialise hides every star and performance text. For custom-level
 * objects it also gathers the buttons of the end-game and end-preview groups, disables them and
 * hides both groups. DisplayScoreUI shows the panel and the performance text for the star count,
 * plays the victory sound and, for custom levels, resets and reveals one group. A coroutine then
 * lights stars one at a time; only after the last one does the callback make that group's buttons
 * interactable, so Initialise must have filled the button lists beforehand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BrivaRix.UI
{

    public class ScoreUI : UIBase
    {
        public GameObject[] stars;
        public GameObject[] performanceText;
        public GameObject endGameButtonGroup;
        public GameObject endPreviewButtonGroup;
        public float uiDelayDuration;
        /// <summary>
        /// Seconds waited before each star appears, the first star included.
        /// </summary>
        public float starDelayDuration;
        /// <summary>
        /// Turns on the button group handling; when false, only stars, text and audio are shown.
        /// </summary>
        public bool isCustomLevelObject;
        public AudioSource victoryAudio;

        /// <summary>
        /// Buttons taken from the group objects by Initialise, kept so they can be disabled on
        /// reset and enabled after the star animation.
        /// </summary>
        private List<Button> endGameButtonObject = new List<Button>();
        private List<Button> endPreviewButtonObject = new List<Button>();

        public override void Initialise()
        {
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(false);
            }

            for (int j = 0; j < performanceText.Length; j++)
            {
                performanceText[j].SetActive(false);
            }

            // Button lists are only filled for custom levels; ResetUI and ActivatesButtonGroup
            // find them empty otherwise.
            if (isCustomLevelObject)
            {
                if (endGameButtonGroup != null)
                {
                    Button[] temp = endGameButtonGroup.GetComponentsInChildren<Button>();
                    if (temp.Length > 0)
                    {
                        foreach (Button button in temp)
                        {
                            button.interactable = false;
                            endGameButtonObject.Add(button);
                        }
                    }
                    endGameButtonGroup.SetActive(false);
                }

                if (endPreviewButtonGroup != null)
                {
                    Button[] temp = endPreviewButtonGroup.GetComponentsInChildren<Button>();
                    if (temp.Length > 0)
                    {
                        foreach (Button button in temp)
                        {
                            button.interactable = false;
                            endPreviewButtonObject.Add(button);
                        }
                    }
                    endPreviewButtonGroup.SetActive(false);
                }
            }

            Hide();
        }

        /// <summary>
        /// starsAwarded indexes performanceText from 1: a value of 1 shows element 0. It must lie
        /// between 1 and performanceText.Length, and at most stars.Length for the animation.
        /// </summary>
        public void DisplayScoreUI(int starsAwarded, bool isPreview = false)
        {
            Show();
            performanceText[starsAwarded - 1].SetActive(true);
            victoryAudio.Play();

            if (isCustomLevelObject)
            {
                // Both groups are hidden and their buttons disabled before one group is shown
                // again, so nothing from an earlier display stays enabled.
                ResetUI();

                if (isPreview)
                {
                    if (endPreviewButtonGroup != null)
                    {
                        endPreviewButtonGroup.SetActive(true);
                    }
                }
                else
                {
                    endGameButtonGroup.SetActive(true);
                }
            }

            // Buttons stay disabled until the last star appears; for example, 3 stars with a 0.5
            // second delay enable them after about 1.5 seconds.
            StartCoroutine(StarAnimator(starsAwarded, starDelayDuration, delegate
            {
                if (isCustomLevelObject)
                {
                    if (isPreview)
                        ActivatesButtonGroup(endPreviewButtonGroup, endPreviewButtonObject);
                    else
                        ActivatesButtonGroup(endGameButtonGroup, endGameButtonObject);
                }
            }));
        }

        /// <summary>
        /// Waits delayDuration before each star, so stars 0 to starsRequired-1 appear in order.
        /// With starsRequired 0 nothing yields and onComplete runs at once.
        /// </summary>
        IEnumerator StarAnimator(int starsRequired, float delayDuration, UnityAction onComplete)
        {
            int starCounter = 0;

            while (starCounter < starsRequired)
            {
                yield return new WaitForSeconds(delayDuration);
                stars[starCounter].SetActive(true);
                starCounter++;
            }

            if (onComplete != null)
                onComplete();
        }

        /// <summary>
        /// Enables every button in targetList; the group's active state is set separately in
        /// DisplayScoreUI.
        /// </summary>
        void ActivatesButtonGroup(GameObject targetGroup, List<Button> targetList)
        {
            foreach (Button button in targetList)
            {
                button.interactable = true;
            }
        }

        /// <summary>
        /// A null group is skipped together with its list.
        /// </summary>
        void ResetUI()
        {
            if (endGameButtonGroup != null)
            {
                foreach (Button button in endGameButtonObject)
                {
                    button.interactable = false;
                }
                endGameButtonGroup.SetActive(false);
            }
            if (endPreviewButtonGroup != null)
            {
                foreach (Button button in endPreviewButtonObject)
                {
                    button.interactable = false;
                }
                endPreviewButtonGroup.SetActive(false);
            }
        }
    }
}
