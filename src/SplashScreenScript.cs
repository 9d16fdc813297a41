using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls Splash Screen Animation
/// </summary>
public class SplashScreenScript: MonoBehaviour
{
    /// <summary>
    /// Institution logo
    /// </summary>
    [SerializeField]
    private Image galratraLogo;

    /// <summary>
    /// Unity logo
    /// </summary>
    [SerializeField]
    private Image unityLogo;

    /// <summary>
    /// Time to show image
    /// </summary>
    [SerializeField]
    private float fadeInDuration;

    /// <summary>
    /// Length of clip
    /// </summary>
    [SerializeField]
    private float stayDuration;

    /// <summary>
    /// Time to remove logo
    /// </summary>
    [SerializeField]
    private float fadeOutDuration;

    /// <summary>
    /// Marker when the game is loaded, do not show splash screen a second time
    /// </summary>
    static bool doNotPlaySplashScreen;

    /// <summary>
    /// Entry point of scene
    /// </summary>
    private void Start()
    {
        // The static flag lives for the whole process, so reloading the scene never replays the
        // splash.
        if(doNotPlaySplashScreen)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // With fade-in 1, stay 2 and fade-out 1, the first logo shows from 0 to 1 and fades
            // from 3 to 4. The Unity logo shows from 4 to 5 and fades from 7 to 8, and the object
            // is disabled at 8.
            Sequence sequence = DOTween.Sequence();

            sequence.Insert(0.0f, galratraLogo.DOColor(Color.white, fadeInDuration));
            sequence.Insert(fadeInDuration + stayDuration, galratraLogo.DOColor(Color.clear, fadeOutDuration));
            sequence.Insert(fadeInDuration + stayDuration + fadeOutDuration, unityLogo.DOColor(Color.white, fadeInDuration));
            sequence.Insert((fadeInDuration + stayDuration) * 2 + fadeOutDuration, unityLogo.DOColor(Color.clear, fadeOutDuration));
            sequence.InsertCallback((fadeInDuration + stayDuration + fadeOutDuration) * 2, () => gameObject.SetActive(false));
        }

        // The flag is set on both branches, including the first play.
        doNotPlaySplashScreen = true;
    }
}
