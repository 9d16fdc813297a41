/*
 * Ends a level when the player reaches this tile. It reads the star count, turns off error
 * messages and controls, and saves progress to PlayerPrefs. The camera then zooms in, and
 * OnZoomedIn plays the victory animation and turns the character toward the camera. Two delays
 * follow: the teleport-out trigger fires first, and then the manager set by InitialiseGoalTile, if
 * one was given, shows the score.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BrivaRix.Core;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class CustomLevelGoalTile : BlockScript
{
    private CustomLevelManager _levelManager;
    [SerializeField]
    private float rotateDuration = 0.5f;

    protected override void Start()
    {
        // These flags are set before base.Start runs, so that base.Start already sees them.
        canStandOn = true;
        canMove = false;
        base.Start();
    }

    public void PlayerOnGoalTile(Animator characterAnimator = null, Animator teleportAnimator = null)
    {
        int stars = GameObject.Find("LevelMusicAndScore").GetComponent<ScoreScript>().StarsObtained();
        // The scene's build index is used as the level number.
        int currentLevel = SceneManager.GetActiveScene().buildIndex;

        FindObjectOfType<ErrorMessageScript>().doNotShowErrorMessage = true;
        FindObjectOfType<NewControlsScript>().enabled = false;
        // The unlock only ever raises the stored value and is skipped in the scene named
        // "CustomLevel". Example: on level 4 with MaxUnlockedLevel 3, it becomes 5; if it is
        // already 7, it stays 7.
        if (!SceneManager.GetActiveScene().name.Equals("CustomLevel") && PlayerPrefs.GetInt("MaxUnlockedLevel") < currentLevel + 1)
        {
            PlayerPrefs.SetInt("MaxUnlockedLevel", currentLevel + 1);
        }
        // The star score is written on every finish. It replaces any earlier score for this level,
        // even a higher one.
        PlayerPrefs.SetInt("ScoreStage" + currentLevel, stars);
        PlayerPrefs.Save();
        // Everything after the save waits until the camera reports that the zoom has finished.
        TouchCamera.Instance.ForceZoomIn(new UnityAction(() => OnZoomedIn(stars, characterAnimator, teleportAnimator)));
    }

    private void OnZoomedIn(int starsObtained, Animator characterAnimator, Animator teleportAnimator)
    {
        // Begin Victory animation
        characterAnimator.Play("Victory");

        // Rotate the character to face toward the main camera
        float newYAngle = Camera.main.transform.rotation.eulerAngles.y;
        // Adding 180 to the camera's yaw gives a heading that faces back toward the camera.
        newYAngle += 180;
        var rotateTo = new Vector3(0, newYAngle, 0);

        float currentYAngle = characterAnimator.transform.rotation.eulerAngles.y;
        var currentRotation = new Vector3(0, currentYAngle, 0);

        // Example: camera yaw 30 gives a target of 210. With a current yaw of 90, the parent turns
        // by 120 degrees, added on its local axis.
        characterAnimator.transform.parent.DOBlendableRotateBy(rotateTo - currentRotation, rotateDuration, RotateMode.LocalAxisAdd);

        // Wait for animation to complete
        float timeNeeded = characterAnimator.GetCurrentAnimatorStateInfo(0).length;
        // Each DelayAction adds 0.2 s. The trigger fires after the clip length plus 0.2, and the
        // score appears 2.2 s after that.
        StartCoroutine(DelayAction(timeNeeded, new UnityAction(() =>
        {
            teleportAnimator.SetTrigger("TeleportOut");

            // Wait for teleport to complete
            int waitForTeleportTime = 2;
            StartCoroutine(DelayAction(waitForTeleportTime, new UnityAction(() =>
            {
                // The score is shown only if InitialiseGoalTile was called with a manager.
                if (_levelManager != null)
                {
                    _levelManager.DisplayScore(starsObtained);
                }
            })));
        })));
    }

    public void InitialiseGoalTile(CustomLevelManager levelManager)
    {
        _levelManager = levelManager;
    }

    private IEnumerator DelayAction(float durationRequired, UnityAction onComplete)
    {
        yield return new WaitForSeconds(durationRequired + 0.2f);
        onComplete?.Invoke();
    }
}
