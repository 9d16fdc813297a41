/*
 * On start, plays a full-screen movie that input can cancel. After waiting for the end of a frame,
 * it switches to nextSceneName through simpleSceneSwitcher.
 */
using System.Collections;
using UnityEngine;

public class MovieScript : MonoBehaviour
{
    [SerializeField] private string movie;
    [SerializeField] private string nextSceneName;
    public int sceneNumber;
    
    [SerializeField] private SimpleSceneSwitcher simpleSceneSwitcher;

    private void Start()
    {
        StartCoroutine(streamVideo(movie));
    }

    private IEnumerator streamVideo(string video)
    {
        Handheld.PlayFullScreenMovie (video, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        yield return new WaitForEndOfFrame ();

        simpleSceneSwitcher.SwitchScene(nextSceneName);
    }
}
