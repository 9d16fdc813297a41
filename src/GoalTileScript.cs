/*
 * Goal tile that, when the player reaches it, records progress in PlayerPrefs and plays an ending
 * sequence. PlayerOnGoalTile stores the unlock and the best score, disables controls, and starts
 * OnZoomedIn right after requesting a camera zoom. OnZoomedIn turns the character to face the
 * camera, waits out the victory clip, triggers the teleport and shows the score popup through
 * chained DelayAction coroutines.
 */
using DG.Tweening;
using BrivaRix.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GoalTileScript : BlockScript
{
    GameObject popup;
    [SerializeField]
    private float rotateDuration = 0.5f;

    protected override void Start()
    {
        canStandOn = true;
        canMove = false;
        base.Start();
        popup = GameObject.Find("Score Popup");
        // The popup can be absent; the sequence then runs but shows no score.
        if(popup != null)
        {
            popup.GetComponent<ScoreUI>().Initialise();
        }
    }

    /// <summary>
    /// OnZoomedIn uses both animators directly, so callers need to pass them even though both
    /// parameters default to null.
    /// </summary>
    public void PlayerOnGoalTile(Animator characterAnimator = null, Animator teleportAnimator = null)
    {
        int starsObtained = GameObject.Find("LevelMusicAndScore").GetComponent<ScoreScript>().StarsObtained();

        // The build index keys both the unlock and the per-stage score.
        int index = SceneManager.GetActiveScene().buildIndex;

        FindObjectOfType<ErrorMessageScript>().doNotShowErrorMessage = true;

        NewControlsScript control = FindObjectOfType<NewControlsScript>();
        control.enabled = false;

        if (!SceneManager.GetActiveScene().name.Equals("CustomLevel"))
        {
            // Unlocks only move forward, and CustomLevel is skipped: finishing build index 5
            // stores 6 unless a higher value is already saved. Missing keys read as 0.
            if (PlayerPrefs.GetInt("MaxUnlockedLevel") < index + 1)
            {
                PlayerPrefs.SetInt("MaxUnlockedLevel", index + 1);
            }
        }
        int oldStars = PlayerPrefs.GetInt("ScoreStage" + index);
        // Only a better score is kept: 2 stars after a stored 3 leaves 3.
        if (starsObtained > oldStars)
        {
            PlayerPrefs.SetInt("ScoreStage" + index, starsObtained);
        }
        PlayerPrefs.Save();

        TouchCamera.Instance.ForceZoomIn(null);
        OnZoomedIn(starsObtained, characterAnimator, teleportAnimator);

    }

    private void OnZoomedIn(int starsObtained,Animator characterAnimator, Animator teleportAnimator)
    {
        //play celebration anim
        characterAnimator.Play("Victory");
        
        //rotate towards the camera
        double currentCameraYRotation = Camera.main.transform.rotation.eulerAngles.y;
        // The turn is camera yaw + 180 minus character yaw: a camera at 30 and a character at 90
        // give 120 degrees, applied to the parent over rotateDuration.
        currentCameraYRotation += 180;
        Vector3 cameraRotation = new Vector3(0, (float)currentCameraYRotation, 0);
        float currentCharacterYRotation = characterAnimator.transform.rotation.eulerAngles.y;
        Vector3 characterRotation = new Vector3(0, currentCharacterYRotation, 0);
        characterAnimator.transform.parent.DOBlendableRotateBy(cameraRotation - characterRotation, rotateDuration, RotateMode.LocalAxisAdd);
        //play teleport anim
        // Play takes effect at the animator's next update; updating it now makes the victory
        // state the current one.
        characterAnimator.Update(0);
        float animLength = characterAnimator.GetCurrentAnimatorStateInfo(0).length;
        // The teleport triggers victory length + 0.2 s after this call, and the popup appears
        // another 2.2 s later.
        StartCoroutine(DelayAction(animLength, () =>
        {
            teleportAnimator.SetTrigger("TeleportOut");
            StartCoroutine(DelayAction(2, () =>
            {
                if (popup != null)
                {
                    popup.GetComponent<ScoreUI>().DisplayScoreUI(starsObtained, false);
                }
            }));
        }));
    }
    IEnumerator DelayAction(float durationRequired,UnityAction onComplete)
    {
        // Each delay is padded by 0.2 s.
        yield return new WaitForSeconds(durationRequired + 0.2f);
        if (onComplete != null)
        {
            onComplete.Invoke();
        }
    }
}
