using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Controls the Stars displayed in pause menu
/// </summary>
public class StarScript : MonoBehaviour
{
    /// <summary>
    /// Displays number of moves needed to get a higher star
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI text;

    /// <summary>
    /// The actual star image
    /// </summary>
    [SerializeField]
    private Image img;

    /// <summary>
    /// Takes note of max number of moves for 3 stars and 2 stars
    /// </summary>
    private ScoreScript scoreScript;

    /// <summary>
    /// Stars are displayed from 3 (0) to 1 (2). Use 3 to disable text
    /// </summary>
    [SerializeField]
    private int number;

    /// <summary>
    /// There are two stars, they are in sequence and should be activated one at a time
    /// </summary>
    private UnityEvent myUnityEvent;

    /// <summary>
    /// Time to fade star out
    /// </summary>
    [SerializeField]
    private float timeToFade;

    /// <summary>
    /// Entry point of scar contain
    /// </summary>
    private void Start()
    {
        scoreScript = GameObject.FindObjectOfType<ScoreScript>();

        // number 0 tracks the 3-star limit and 1 the 2-star limit. Any other value blanks the
        // text, and CheckStars then never hides the star.
        if (number == 0)
        {
            text.text = scoreScript.maxMovesFor3Stars.ToString();
        }
        else if (number == 1)
        {
            text.text = scoreScript.maxMovesFor2Stars.ToString();
        }
        else
        {
            text.text = string.Empty;
        }

        // The event is created only once per component.
        if(myUnityEvent == null)
        {
            myUnityEvent = new UnityEvent();
            myUnityEvent.AddListener(CheckStars);
        }
        
    }

    /// <summary>
    /// If player exceeds the max number of moves for the curren star, disable it
    /// </summary>
    private void CheckStars()
    {
        // Once the move count exceeds the limit, the star fades out and the event is dropped so
        // Update stops checking. Lowering the count afterwards does not bring the star back.
        if (number == 0)
        {
            if (scoreScript.maxMovesFor3Stars < scoreScript.movesTaken)
            {
                myUnityEvent.RemoveListener(CheckStars);

                text.text = string.Empty;

                img.DOColor(Color.clear, timeToFade);

                myUnityEvent = null;
            }

        }
        else if (number == 1)
        {
            if (scoreScript.maxMovesFor2Stars < scoreScript.movesTaken)
            {
                myUnityEvent.RemoveListener(CheckStars);

                text.text = string.Empty;

                img.DOColor(Color.clear, timeToFade);

                myUnityEvent = null;
            }
        }
    }

    /// <summary>
    /// Constantly checking if the required number of moves has been exceeded
    /// </summary>
    private void Update()
    {
        // A null event means the star has already been lost, or it was never set up.
        if (myUnityEvent != null)
        {
            myUnityEvent.Invoke();
        }
    }
}
