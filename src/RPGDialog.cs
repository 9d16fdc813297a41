/*
 * Reveals dialog text on a TextMeshPro component typewriter-style. setText puts the whole string
 * in place, then a coroutine raises maxVisibleCharacters one step at a time at charsPerSecond and
 * clears isWriting once it runs past the end. FinishWrite stops the coroutine and shows everything
 * at once.
 */
using System.Collections;
using UnityEngine;
using TMPro;

[System.Serializable]
public class LevelDialogData
{
    public string Character, Side, Emote, Dialogue;

}

public class RPGDialog : MonoBehaviour {
    
    [HideInInspector]
	public TMP_Text dialog;
    
    UILabel speaker;
    UISprite avaImg;
    UISprite background;
    
    [HideInInspector]
    public UIButtonNGUI nextBtn;

    Vector3 initBackSize;
    Vector3 initNextBtnPos;

    public int charsPerSecond = 40;
    
    public int maxLines = 2;

    [HideInInspector]
    public bool waitingNext;

	[HideInInspector]
	public bool isWriting;

	IEnumerator coroutine;

    int currentLines;

    string mText;

    int mOffset;
    int mIniOffset;

    float mNextChar;

    bool hasTextChanged;

    void Awake(){
        dialog = transform.GetComponent<TMP_Text> ();
    }

    /// <summary>
    /// The listener is added on enable and removed on disable. TEXT_CHANGED_EVENT fires for any
    /// TextMeshPro object, so any text change sets the flag.
    /// </summary>
    void OnEnable () 
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    void OnDisable () 
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    void ON_TEXT_CHANGED(Object obj)
    {
        hasTextChanged = true;
    }
    
    /// <summary>
    /// Resets the page counters and starts a fresh reveal from zero visible characters. isWriting
    /// stays true until the coroutine ends or FinishWrite runs.
    /// </summary>
    public void setText ( string text ) {

        mOffset = 0;
        currentLines = 0;

        dialog.text = text;
        mText = text;

        isWriting = true;

        coroutine = RevealCharacters (dialog);

		StartCoroutine (coroutine);
    }

    public void FinishWrite ( ) {
        StopCoroutine (coroutine);
        dialog.maxVisibleCharacters = dialog.textInfo.characterCount;

        isWriting = false;
    }

    IEnumerator RevealCharacters (TMP_Text textComponent)
    {   
        textComponent.ForceMeshUpdate ();

        TMP_TextInfo textInfo = textComponent.textInfo;

        int totalVisibleCharacters = textInfo.characterCount;

        int visibleCount = 0;

        while (true)
        {
            if (hasTextChanged)
            {
                totalVisibleCharacters = textInfo.characterCount; // Update visible character count.
                hasTextChanged = false;
            }


            // Counts from 0 through totalVisibleCharacters inclusive. With 3 characters, 0 to 3
            // are shown over four waits, and the loop ends when visibleCount reaches 4.
            if (visibleCount > totalVisibleCharacters && visibleCount >= totalVisibleCharacters)
            {
           		isWriting = false;
                yield break;
            }

            textComponent.maxVisibleCharacters = visibleCount;
			visibleCount += 1;
            // At 40 characters per second each wait is 0.025 s. A rate raised by
            // receivedFinishThis applies from the next wait.
            yield return new WaitForSeconds (1f / charsPerSecond);
        }
    }

    /// <summary>
    /// Reveals whole words every 0.1 s. Each step shows up to the end of the previous word, until
    /// the full character count is visible.
    /// </summary>
    IEnumerator RevealWords (TMP_Text textComponent)
    {   
        textComponent.ForceMeshUpdate ();

        int totalWordCount = textComponent.textInfo.wordCount;

        int totalVisibleCharacters = textComponent.textInfo.characterCount;


        int counter = 0;
        int currentWord = 0;
        int visibleCount = 0;

        while (true)
        {
            currentWord = counter % (totalWordCount + 1);

            if (currentWord == 0)
            {
                visibleCount = 0;
            } else if (currentWord < totalWordCount)
            {
                visibleCount = textComponent.textInfo.wordInfo[currentWord - 1].lastCharacterIndex + 1;
            } else if (currentWord == totalWordCount)
            {
                visibleCount = totalVisibleCharacters;
            }

            textComponent.maxVisibleCharacters = visibleCount;

            if (visibleCount >= totalVisibleCharacters)
            {
                isWriting = false;
                yield break;
            }

            counter += 1;

            yield return new WaitForSeconds (0.1f);
        }
    }

    /// <summary>
    /// Clears the shown text, drops the first mOffset characters of the stored text and resets the
    /// page counters.
    /// </summary>
    public void receivedNextWaiting () {

        dialog.text = string.Empty;
        mText = mText.Remove ( 0, mOffset );
        mOffset = 0;
        currentLines = 0;

        waitingNext = false;
    }

    public void receivedFinishThis () {

        charsPerSecond = 1000;
    }
}
