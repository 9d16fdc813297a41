using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a speech-bubble error message. The box slides in, holds, and slides out while the bubble
/// fades to clear, and then EnableControlsStateMachineScript resets everything. PrintErrorMessage
/// turns the controls (ncs) off for the duration and adds any pending bridgeErrorMessage on a
/// second line. PrintErrorMessageWithoutPause leaves the controls alone and ignores the bridge
/// text. While doNotShowErrorMessage is true, both methods do nothing and the reset leaves the
/// controls off.
/// </summary>
public class ErrorMessageScript : MonoBehaviour
{
    private Text text;
    [HideInInspector]
    public string bridgeErrorMessage;
    private NewControlsScript ncs;
    [HideInInspector]
    public bool doNotShowErrorMessage;
    private Sequence bubbleSequence;
    private RectTransform errorMessageBox;

    [SerializeField]
    private Image bubble;
    [SerializeField]
    private float timeBeforeDisappear = 1.5f;
    [SerializeField]
    private float timeToDisappear = 0.5f;
    [SerializeField]
    private float timeToAppear = 0.25f;

    private void Start()
    {
        ncs = FindObjectOfType<NewControlsScript>();
        text = GameObject.Find("ErrorMessage").GetComponent<Text>();
        errorMessageBox = GameObject.Find("ErrorMessageBox").GetComponent<RectTransform>();
    }

    public void PrintErrorMessageWithoutPause(string error)
    {
        if(!doNotShowErrorMessage)
        {
            // Killing the running sequence keeps an older message's end callback from firing
            // halfway through the new one.
            if(bubbleSequence != null)
            {
                bubbleSequence.Kill();
            }
            text.text = error;
            bubbleSequence = DOTween.Sequence();
            bubbleSequence.Insert(0, errorMessageBox.DOAnchorPosY(-100, timeToAppear));
            bubbleSequence.Insert(0, bubble.DOColor(Color.white, timeToAppear));
            // The interval holds the bubble; the hide tweens are inserted at its end, so the
            // appended callback runs after they finish.
            bubbleSequence.AppendInterval(timeBeforeDisappear);
            // The box slides back over timeToAppear while the bubble fades over timeToDisappear.
            // Example with 0.25, 1.5 and 0.5: the box shows from 0 to 0.25, starts leaving at
            // 1.75, and the callback runs at 2.25.
            bubbleSequence.Insert(timeToAppear + timeBeforeDisappear, errorMessageBox.DOAnchorPosY(100, timeToAppear));
            bubbleSequence.Insert(timeToAppear + timeBeforeDisappear, bubble.DOColor(Color.clear, timeToDisappear));
            bubbleSequence.AppendCallback(() => EnableControlsStateMachineScript());
        }
    }

    public void PrintErrorMessage(string error)
    {
        if(!doNotShowErrorMessage)
        {
            if(bubbleSequence != null)
            {
                bubbleSequence.Kill();
            }
            if(bridgeErrorMessage != string.Empty)
            {
                text.text = error + "\n" + bridgeErrorMessage;
            } 
            else
            {
                text.text = error;
            }
            // The controls stay off until the sequence's end callback turns them back on.
            ncs.enabled = false;
            bubbleSequence = DOTween.Sequence();
            bubbleSequence.Insert(0, errorMessageBox.DOAnchorPosY(-100, timeToAppear));
            bubbleSequence.Insert(0, bubble.DOColor(Color.white, timeToAppear));
            bubbleSequence.AppendInterval(timeBeforeDisappear);
            bubbleSequence.Insert(timeToAppear + timeBeforeDisappear, errorMessageBox.DOAnchorPosY(100, timeToAppear));
            bubbleSequence.Insert(timeToAppear + timeBeforeDisappear, bubble.DOColor(Color.clear, timeToDisappear));
            bubbleSequence.AppendCallback(() => EnableControlsStateMachineScript());
        }
    }

    public void EnableControlsStateMachineScript()
    {
        if(bubbleSequence != null)
        {
            bubbleSequence.Kill();
        }
        // The box is parked at y = 650, which is not the 100 used by the slide-out, and the bubble
        // is made fully clear.
        Vector2 pos = errorMessageBox.anchoredPosition;
        pos.y = 650;
        errorMessageBox.anchoredPosition = pos;
        bubble.color = Color.clear;
        if(!doNotShowErrorMessage)
        {
            // When messages are suppressed, for example once the goal tile is reached, the
            // controls stay disabled.
            ncs.enabled = true;
        }
        bridgeErrorMessage = string.Empty;
        bubbleSequence = null;

    }

    public void Update()
    {
        // Copying the camera's rotation each frame keeps the bubble facing the camera.
        transform.rotation = Camera.main.transform.rotation;
    }
}
