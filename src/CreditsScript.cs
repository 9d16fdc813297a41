/*
 * Runs the end credits. BeginCredits scrolls the panel up, and when the scroll ends Fade takes
 * over. Fade fades the credit texts and logo out and fades the thank-you text in. After a pause it
 * destroys the audio pool object and loads scene 0.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class CreditsScript : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private float comingUpDuration;
    [SerializeField]
    private Text credits;
    [SerializeField]
    private Text creditsLegal;
    [SerializeField]
    private Image logo;
    [SerializeField]
    private float timeBeforeFadeOutDuration;
    [SerializeField]
    private float fadeOutDuration;
    [SerializeField]
    private float fadeInDuration;

    [SerializeField]
    private TextMeshProUGUI thankYouForPlaying;

    public void BeginCredits()
    {
        // OutCubic makes the scroll slow down as it nears y = 415. Fade runs only after the scroll
        // has finished.
        rectTransform.DOAnchorPosY(415, comingUpDuration).SetEase(Ease.OutCubic).OnComplete(() => Fade());
    }

    private void Fade()
    {
        // Example with delay 1, fade-out 0.5 and fade-in 1: the three fade-outs run together from
        // 1 to 1.5 and the thank-you text fades in from 1.5 to 2.5. AppendInterval adds its 2
        // seconds after that end, so both callbacks run at 4.5.
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(timeBeforeFadeOutDuration, credits.DOColor(Color.clear, fadeOutDuration))
            .Insert(timeBeforeFadeOutDuration, creditsLegal.DOColor(Color.clear, fadeOutDuration))
            .Insert(timeBeforeFadeOutDuration, logo.DOColor(Color.clear, fadeOutDuration))
            .Insert(timeBeforeFadeOutDuration + fadeOutDuration, thankYouForPlaying.DOColor(Color.white, fadeInDuration))
            .AppendInterval(2).AppendCallback(() => Destroy(GameObject.Find("MundoSound_Audio_Pool")))
            .AppendCallback(() => SceneManager.LoadScene(0));
    }
}
