using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Controls Semi-Transition at the end of the game
/// </summary>
public class FinalSequence : MonoBehaviour
{
    /// <summary>
    /// Black image that appears to cover the world
    /// </summary>
    [SerializeField]
    GameObject background;

    /// <summary>
    /// Text showing thank yous
    /// </summary>
    [SerializeField]
    GameObject text;

    /// <summary>
    /// Auto-scrolling Thank You roll
    /// </summary>
    [SerializeField]
    CreditsScript creditsScript;

    /// <summary>
    /// Fade in time
    /// </summary>
    [SerializeField]
    float durationIn = 2;
    
    /// <summary>
    /// Fade out time
    /// </summary>
    [SerializeField]
    float durationOut = 2;

    /// <summary>
    /// Wait time
    /// </summary>
    [SerializeField]
    float durationWait = 3;

    Sequence seq;

    /// <summary>
    /// Runs the animation
    /// </summary>
    public void Transition()
    {
        seq = DOTween.Sequence();
        // The objects must be active before their tweens start.
        background.SetActive(true);
        text.SetActive(true);
        // With the defaults the background and text fade in from 0 to 2, the text is held until
        // 5, fades out from 5 to 7, and credits start at 7.
        seq.Append(background.GetComponent<UnityEngine.UI.Image>().DOFade(1f, durationIn))
            .Join(text.GetComponent<TextMeshProUGUI>().DOColor(Color.white, durationIn))
            .AppendInterval(durationWait)
            .Append(text.GetComponent<TextMeshProUGUI>().DOColor(Color.clear, durationOut))
            .AppendCallback(() =>
            {
                creditsScript.BeginCredits();
            })
            ;
    }
}
