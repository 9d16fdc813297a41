/*
 * Plays a scene's dialogue one line per player advance while player input is disabled.
 * StartDialogue picks a resource file from the active scene's build index, and FinalDialogue loads
 * the ending file. Both reset the position and call NextDialogueSequence, which shows each line
 * through dialogScript and highlights the speaking side. When the lines run out or the player
 * skips, a level dialogue marks the sequencer task finished and restores input, while the final
 * dialogue hands over to finalSeq.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogLoader : MonoBehaviour
{
    [SerializeField]
    private string stageNumber;

    private LevelDialogData[] levelDialog;
    [SerializeField]
    private RPGDialog dialogScript;
    [SerializeField]
    private GameObject popup;
    [SerializeField]
    private Image leftCharImage;
    [SerializeField]
    private Image rightCharImage;
    [SerializeField]
    private GameObject leftCharName;
    [SerializeField]
    private GameObject rightCharName;
    [SerializeField]
    private DisableControls inputDisable;
    [SerializeField]
    private BrivaRix.Utilities.Level.LevelSequencerTask sequenceTask;
    [SerializeField]
    private FinalSequence finalSeq;

    /// <summary>
    /// Index of the next line to show. It equals the line count once every line has been shown.
    /// </summary>
    private int currentSegment = 0;
    /// <summary>
    /// Read only by the parameterless ToggleCharacterFocus. True means the left character speaks
    /// next.
    /// </summary>
    private bool currentTalker = true;

    private Color fade;

    private bool finalDialogue = false;

    public void StartDialogue()
    {
        inputDisable.DisableInput();

        int currentIndex = SceneManager.GetActiveScene().buildIndex;
        // Build index 3 gives "03" and 12 gives "12", so the file loaded is Dialogue/Level_03 or
        // Dialogue/Level_12.
        if (currentIndex < 10)
        {
            stageNumber = "0" + currentIndex;
        }
        else
        {
            stageNumber = "" + currentIndex;
        }

        if (stageNumber == null || stageNumber == "" || stageNumber == "0")
        {
            stageNumber = "01";
        }

        currentSegment = 0;
        currentTalker = true;
        finalDialogue = false;

        fade = new Vector4(.31f, .31f, .31f, 1f);

        // With no dialogue file for this stage, the step ends at once: the popup hides, input
        // returns and the sequencer task is marked finished.
        if ((Resources.Load("Dialogue/Level_" + stageNumber) as TextAsset) == null)
        {
            popup.SetActive(false);
            inputDisable.EnableInput();
            sequenceTask.taskFinished = true;
        }
        else
        {
            levelDialog = JsonHelper.FromJson<LevelDialogData>((Resources.Load("Dialogue/Level_" + stageNumber) as TextAsset).ToString());
            NextDialogueSequence();
        }
    }

    public void FinalDialogue()
    {
        popup.SetActive(true);
        inputDisable.DisableInput();

        popup.SetActive(true);

        currentSegment = 0;
        currentTalker = true;
        finalDialogue = true;

        if ((Resources.Load("Dialogue/End") as TextAsset) == null)
        {
            popup.SetActive(false);
            inputDisable.EnableInput();
        }
        else
        {
            levelDialog = JsonHelper.FromJson<LevelDialogData>((Resources.Load("Dialogue/End") as TextAsset).ToString());
            NextDialogueSequence();
        }
    }

    public void NextDialogueSequence()
    {
        // An advance while a line is still being typed only completes that line. The next advance
        // moves on.
        if (dialogScript.isWriting)
        {
            dialogScript.FinishWrite();
        }
        else
        {
            if (currentSegment < levelDialog.Length)
            {
                ToggleCharacterFocus(currentSegment);

                dialogScript.setText(levelDialog[currentSegment].Dialogue);

                currentSegment++;
            }
            else
            {
                if (finalDialogue)
                {
                    finalSeq.Transition();
                }
                else
                {
                    sequenceTask.taskFinished = true;
                    inputDisable.EnableInput();
                }
            }
        }
    }

    /// <summary>
    /// Ends the dialogue the same way as running out of lines, whichever line is showing.
    /// </summary>
    public void SkipDialogue()
    {
        if (finalDialogue)
        {
            finalSeq.Transition();
        }
        else
        {
            sequenceTask.taskFinished = true;
            inputDisable.EnableInput();
        }
    }

    /// <summary>
    /// Alternates focus on each call regardless of the dialogue data.
    /// </summary>
    public void ToggleCharacterFocus()
    {
        if (currentTalker)
        {
            leftCharImage.color = Color.white;
            rightCharImage.color = fade;
            leftCharName.SetActive(true);
            rightCharName.SetActive(false);
        }
        else
        {
            rightCharImage.color = Color.white;
            leftCharImage.color = fade;
            leftCharName.SetActive(false);
            rightCharName.SetActive(true);
        }

        currentTalker = !currentTalker;
    }

    public void ToggleCharacterFocus(int current)
    {
        // Side must be exactly "Left" or "Right". Any other value leaves the previous highlighting
        // unchanged.
        switch (levelDialog[current].Side)
        {
            case "Left":
                leftCharImage.color = Color.white;
                rightCharImage.color = fade;
                leftCharName.SetActive(true);
                rightCharName.SetActive(false);
                break;
            case "Right":
                rightCharImage.color = Color.white;
                leftCharImage.color = fade;
                leftCharName.SetActive(false);
                rightCharName.SetActive(true);
                break;
            default:
                break;
        }
    }
}
