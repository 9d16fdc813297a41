/*
 * Shows a loading screen while switching scenes. Either load call turns on the background and
 * starts a coroutine. The coroutine fades the loading UI in, picks a tip and starts the
 * loading-text pulse. It then loads the scene asynchronously with activation held back, and moves
 * the slider to follow progress. When progress reaches 0.9 it waits fixedLoadingLag, stops the
 * pulse, fades the UI out and lets the new scene activate. isLoading blocks further loads on this
 * component and is never reset here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class LoadingText
{
    public List<string> tipsAndHints;
}


public class SceneLoader : MonoBehaviour {
    private AsyncOperation m_asyncOperation;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Image sliderBoarder;
    [SerializeField]
    private Image slider;
    [SerializeField]
    private Image player;
    [SerializeField]
    private Image star;
    [SerializeField]
    private Image loadingText;
    [SerializeField]
    private float timeToFadeInAndOut;
    [SerializeField]
    private float fixedLoadingLag = 1.5f;
    [SerializeField]
    private Text tips;

    [SerializeField]
    private ParticleSystem[] particlesToKill;

    /// <summary>
    /// Set by both coroutines; while it is true, the load calls start no second coroutine.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Holds the current half of the loading-text pulse, so that it can be killed before the final
    /// fade-out.
    /// </summary>
    private Tweener loadingTextTween;
    private List<string> possibleTips = new List<string>();


    public TextAsset quoteSource;

    LoadingText _tipsData;

    private void Start()
    {
        // Without a quote source _tipsData stays null and the fixed tip is shown instead.
        if (quoteSource != null)
        {
            _tipsData = JsonUtility.FromJson<LoadingText>(quoteSource.text);
        }
    }

    public void LoadLevelByInt(int buildIndex)
    {
        if (!isLoading)
        {
            // The background is turned on before the coroutine starts, so its fade to black is
            // visible.
            background.gameObject.SetActive(true);
            StartCoroutine(LoadLevel(buildIndex));
        }
    }

    public void LoadLevelByName(string sceneName)
    {
        if (!isLoading)
        {
            background.gameObject.SetActive(true);
            StartCoroutine(LoadLevel(sceneName));
        }
    }

    IEnumerator LoadLevel(string sceneToLoad)
    {
        isLoading = true;

        // Stop particles on current level
        if (particlesToKill != null)
        {
            foreach (ParticleSystem ps in particlesToKill)
            {
                // StopEmittingAndClear also removes particles that are already alive, so none stay
                // visible over the loading screen.
                ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        background.DOColor(Color.black, timeToFadeInAndOut);
        sliderBoarder.DOColor(Color.white, timeToFadeInAndOut);
        slider.DOColor(Color.white, timeToFadeInAndOut);
        player.DOColor(Color.white, timeToFadeInAndOut);
        star.DOColor(Color.white, timeToFadeInAndOut);
        loadingText.DOColor(Color.white, timeToFadeInAndOut);
        tips.DOColor(Color.white, timeToFadeInAndOut);

        if(_tipsData == null)
        {
            tips.text = "The GALRATRA campus is designed with wind channels in mind to promote good air circulation.";
        }
        else
        {
            // With int arguments Random.Range excludes the upper bound, so the index runs from 0
            // to Count-1. The list must not be empty, because index 0 of an empty list throws.
            tips.text = _tipsData.tipsAndHints[Random.Range(0, _tipsData.tipsAndHints.Count)];
        }

        // The load only starts after the fade-in has finished.
        yield return new WaitForSeconds(timeToFadeInAndOut);

        // Starts the endless pulse. It fades the text out first, because the text has just faded
        // in.
        LoadingTextToClear();

        m_asyncOperation = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);

        // With activation held back, progress stops at 0.9 and isDone stays false. The loop below
        // therefore keeps going until activation is allowed.
        m_asyncOperation.allowSceneActivation = false;
        // The slider's starting x is captured once; the bar moves from there toward 0.
        float currentSliderx = slider.rectTransform.localPosition.x;

        while (!m_asyncOperation.isDone)
        {
            // At progress 0.9 the factor is 0. For example, with a starting x of -300 and progress
            // 0.45, (0.9-0.45)/0.9 = 0.5 gives -150.
            float currentX = (0.9f - m_asyncOperation.progress) / 0.9f * currentSliderx;
            Vector3 v3 = slider.rectTransform.localPosition;
            v3.x = currentX;
            slider.rectTransform.localPosition = v3;

            if (m_asyncOperation.progress >= 0.9f)
            {
                yield return new WaitForSeconds(fixedLoadingLag);

                // Killing the tween skips its OnComplete, so the pulse stops restarting before the
                // text fades to clear below.
                if(loadingTextTween!=null) loadingTextTween.Kill();
                
                sliderBoarder.DOColor(Color.clear, timeToFadeInAndOut);
                slider.DOColor(Color.clear, timeToFadeInAndOut);
                player.DOColor(Color.clear, timeToFadeInAndOut);
                star.DOColor(Color.clear, timeToFadeInAndOut);
                loadingText.DOColor(Color.clear, timeToFadeInAndOut);
                tips.DOColor(Color.clear, timeToFadeInAndOut);

                yield return new WaitForSeconds(timeToFadeInAndOut);
                // Lets the held scene activate now that the loading UI has faded out.
                m_asyncOperation.allowSceneActivation = true;

                // From here on, the loop condition checks this unload operation and no longer the
                // load.
                m_asyncOperation = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneToLoad));
            }
            // Progress is checked once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Follows the same flow as the name version, but it leaves particlesToKill running. It also
    /// starts the text pulse after it begins the async load, not before.
    /// </summary>
    IEnumerator LoadLevel(int sceneToLoad)
    {
        isLoading = true;

        background.DOColor(Color.black, timeToFadeInAndOut);
        sliderBoarder.DOColor(Color.white, timeToFadeInAndOut);
        slider.DOColor(Color.white, timeToFadeInAndOut);
        player.DOColor(Color.white, timeToFadeInAndOut);
        star.DOColor(Color.white, timeToFadeInAndOut);
        loadingText.DOColor(Color.white, timeToFadeInAndOut);
        tips.DOColor(Color.white, timeToFadeInAndOut);

        if (_tipsData == null)
        {
            tips.text = "The GALRATRA campus is designed with wind channels in mind to promote good air circulation.";
        }
        else
        {
            tips.text = _tipsData.tipsAndHints[Random.Range(0, _tipsData.tipsAndHints.Count)];
        }

        yield return new WaitForSeconds(timeToFadeInAndOut);
        
        m_asyncOperation = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);

        m_asyncOperation.allowSceneActivation = false;
        float currentSliderx = slider.rectTransform.localPosition.x;

        LoadingTextToClear();

        while (!m_asyncOperation.isDone)
        {
            float currentX = (0.9f - m_asyncOperation.progress) / 0.9f * currentSliderx;
            Vector3 v3 = slider.rectTransform.localPosition;
            v3.x = currentX;
            slider.rectTransform.localPosition = v3;

            if (m_asyncOperation.progress >= 0.9f)
            {
                yield return new WaitForSeconds(fixedLoadingLag);

                if(loadingTextTween!=null)loadingTextTween.Kill();

                sliderBoarder.DOColor(Color.clear, timeToFadeInAndOut);
                slider.DOColor(Color.clear, timeToFadeInAndOut);
                player.DOColor(Color.clear, timeToFadeInAndOut);
                star.DOColor(Color.clear, timeToFadeInAndOut);
                loadingText.DOColor(Color.clear, timeToFadeInAndOut);
                tips.DOColor(Color.clear, timeToFadeInAndOut);

                yield return new WaitForSeconds(timeToFadeInAndOut);
                m_asyncOperation.allowSceneActivation = true;

                m_asyncOperation = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
                // Picks the new active scene by build index instead of by name.
                SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(sceneToLoad));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Together with LoadingTextToClear this makes an endless pulse. Each one starts the other on
    /// completion, so a full cycle takes two times timeToFadeInAndOut. loadingTextTween always
    /// holds the newest tween.
    /// </summary>
    private void LoadingTextToWhite()
    {
        loadingTextTween = loadingText.DOColor(Color.white, timeToFadeInAndOut).OnComplete(()=> 
        {
            LoadingTextToClear();
        });
    }

    /// <summary>
    /// Each call replaces loadingTextTween, so a later Kill only hits the newest half of the pulse.
    /// </summary>
    private void LoadingTextToClear()
    {
        loadingTextTween = loadingText.DOColor(Color.clear, timeToFadeInAndOut).OnComplete(()=> 
        {
            LoadingTextToWhite();
        });
       
    }
}
