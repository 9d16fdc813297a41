/*
 * Manages the button groups on the end-of-level score panel. Initialise collects the buttons under
 * the end-game and end-preview groups, makes them non-interactable, hides both groups and then
 * hides the panel. DisplayScoreUI shows the panel; for custom level objects it first resets both
 * groups and then turns on the one that matches isPreview, and finally it makes that group's
 * buttons clickable. The cached button lists are the state these methods share. They are only
 * filled when isCustomLevelObject is set, so Initialise must run before DisplayScoreUI for any
 * button to become clickable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace BrivaRix.UI
{
    public class CustomLevelScoreUI : UIBase 
    {
        public GameObject endGameButtonGroup;
        public GameObject endPreviewButtonGroup;
        public float uiDelayDuration;
        public float starDelayDuration;
        public bool isCustomLevelObject;

        /// <summary>
        /// Filled by Initialise and read by ResetUI and ActivatesButtonGroup; stays null when no
        /// buttons were found.
        /// </summary>
        private List<Button> endGameButtonObject;
        private List<Button> endPreviewButtonObject;

        /// <summary>
        /// Leaves every collected button disabled and every group inactive, so DisplayScoreUI
        /// always starts from a closed state.
        /// </summary>
        public override void Initialise()
        {
            if (isCustomLevelObject)
            {
                if(endGameButtonGroup != null)
                {
                    // GetComponentsInChildren without includeInactive only finds buttons on active
                    // objects, so this has to run while the group is still active. Once the group
                    // is deactivated below, a later call finds no buttons.
                    Button[] buttonArr = endGameButtonGroup.GetComponentsInChildren<Button>();
                    if (buttonArr.Length >0)
                    {
                        if (endGameButtonObject == null)
                        {
                            endGameButtonObject = new List<Button>();
                        }

                        foreach (Button buttonObject in buttonArr)
                        {
                            buttonObject.interactable = false;
                            endGameButtonObject.Add(buttonObject);
                        }
                    }
                    // The group is hidden even when it held no buttons.
                    endGameButtonGroup.SetActive(false);
                }

                if (endPreviewButtonGroup != null)
                {
                    Button[] buttonArr = endPreviewButtonGroup.GetComponentsInChildren<Button>();
                    if (buttonArr.Length > 0)
                    {
                        if (endPreviewButtonObject == null)
                        {
                            endPreviewButtonObject = new List<Button>();
                        }
                        
                        foreach (Button buttonObject in buttonArr)
                        {
                            buttonObject.interactable = false;
                            endPreviewButtonObject.Add(buttonObject);
                        }
                    }
                    endPreviewButtonGroup.SetActive(false);
                }
            }
            
            Hide();
        }

        /// <summary>
        /// Show comes first so the panel is visible before its groups change.
        /// </summary>
        public void DisplayScoreUI(int starsAwarded, bool isPreview = false)
        {
            Show();
            if (isCustomLevelObject)
            {
                // Disables and hides both groups so only the requested group ends up active. This
                // matters when the panel is shown a second time with a different isPreview value.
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
            
            // This runs even when isCustomLevelObject is false. In that case Initialise never
            // filled the lists, so no button changes.
            if (isPreview)
            {
                ActivatesButtonGroup(endPreviewButtonGroup, endPreviewButtonObject);
            }
            else
            {
                ActivatesButtonGroup(endGameButtonGroup, endGameButtonObject);
            }
        }

        private void ActivatesButtonGroup(GameObject targetGroup, List<Button> targetList)
        {
            // A null list means Initialise found no buttons for this group, or the object is not a
            // custom level object.
            if (targetList == null)
            {
                return;
            }

            foreach (Button buttonObject in targetList)
            {
                buttonObject.interactable = true;
            }
        }

        /// <summary>
        /// Used only by DisplayScoreUI, to return both groups to the state Initialise leaves them
        /// in.
        /// </summary>
        private void ResetUI()
        {
            if (endGameButtonGroup != null)
            {
                if (endGameButtonObject != null)
                {
                    foreach (Button buttonObject in endGameButtonObject)
                    {
                        buttonObject.interactable = false;
                    }
                }
                endGameButtonGroup.SetActive(false);
            }

            if (endPreviewButtonGroup != null)
            {
                if (endPreviewButtonObject != null)
                {
                    foreach (Button buttonObject in endPreviewButtonObject)
                    {
                        buttonObject.interactable = false;
                    }
                }
                endPreviewButtonGroup.SetActive(false);
            }
        }

    }
}
