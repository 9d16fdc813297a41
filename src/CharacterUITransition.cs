/*
 * Animates a character-selection button and stores the chosen gender in PlayerPrefs. Start caches
 * a one-point path to shiftTarget and the button's starting position. ShiftCharacterButton slides
 * the button along that path, pauses, then reloads the active scene. ResetButton puts back what
 * the slide and FadeButton changed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CharacterUITransition : MonoBehaviour
{

    [SerializeField]
    private Transform shiftTarget;
    [SerializeField]
    private float duration;

    Vector3[] pathList;
    Vector3 originalPosLocal;

    void Start()
    {
        // Read only once, so moving shiftTarget after Start does not change the path.
        pathList = new Vector3[] { shiftTarget.localPosition };
        originalPosLocal = transform.localPosition;
    }
    void Update()
    {

    }
    public void ShiftCharacterButton()
    {
        // The button stays disabled until the reload, so a second tap cannot queue another
        // sequence.
        transform.GetComponent<Button>().interactable = false;
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOLocalPath(pathList, duration, PathType.Linear, PathMode.Sidescroller2D, 10, Color.green).SetEase(Ease.InOutCirc));
        mySequence.AppendInterval(1.5f);

        // Reload scene to load a level with current character preference
        mySequence.AppendCallback(() =>
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        });
    }

    public void FadeButton()
    {
        GetComponent<Button>().interactable = false;
        GetComponent<Image>().DOFade(0, duration);
        transform.GetChild(0).GetComponent<Image>().DOFade(0, duration);
    }

    public void ResetButton()
    {
        // Setting the color to opaque white also undoes FadeButton's alpha fade on this image.
        transform.localPosition = originalPosLocal;
        transform.GetComponent<Button>().interactable = true;
        GetComponent<Image>().color = Color.white;
    }

    public void SelectGender(int gender)
    {
        // Any value other than 0 or 1 is stored as 0; for example, 5 becomes 0.
        if (!(gender == 0 || gender == 1))
        {
            gender = 0;
        }

        PlayerPrefs.SetInt("CharacterGender", gender);

    }

}
