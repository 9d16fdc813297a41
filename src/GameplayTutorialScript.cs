/*
 * In-level tutorial that polls grid cells every frame and moves through groups of highlighted
 * objects, text and animator states as target cells fill. Start picks one chain of handlers by
 * tutorialNumber and registers its first handler on a private UnityEvent, which Update invokes.
 * Each handler waits for its cell, swaps itself for the next handler, restores the old group's
 * layers, increments part and highlights the next group. A final handler nulls the event,
 * deactivates the object and restores lights, layers and text through EndTutorial. GetCannotMove
 * exposes a flag that some steps set or clear.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using TMPro;
using UnityEngine;

[System.Serializable]
public class TutorialObject
{
    /// <summary>
    /// One entry per tutorial step, indexed by part.
    /// </summary>
    public GameObject[] objectsToHighlight;
}

public class GameplayTutorialScript : MonoBehaviour {

    [SerializeField]
    private int tutorialNumber;
    [SerializeField]
    private bool cannotMove;

    private UnityEvent myUnityEvent;
    private Tilemap tilemap;

    /// <summary>
    /// Current step; it indexes tutorialObjects and is only ever incremented.
    /// </summary>
    private int part;

    //light settings
    public Color originalGlobalLightColor;
    public Color targetGlobalLightColor;
    public Light originalGlobalLight;
    public GameObject tutorialLight;

    public TutorialObject[] tutorialObjects;
    /// <summary>
    /// Saved layers in traversal order, read back by position in UnhighlightGameObject.
    /// </summary>
    private List<int> layerList = new List<int>();

    public GameObject tutorialText;
    [SerializeField]
    private string[] tutorialStrings;
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUI;

    public Animator animator;
	
	void Start () {
        if (myUnityEvent == null)
        {
            myUnityEvent = new UnityEvent();
        }

        tilemap = GameObject.Find("Tilemap").GetComponent<Tilemap>();
		// Any other number registers no handler, so Update invokes an empty event and the tutorial
		// never advances on its own.
		switch (tutorialNumber)
        {
            case 1:
                myUnityEvent.AddListener(Tutorial1);
                animator.Play("Stage1TutorialPart1");
            break;

            case 2:
                myUnityEvent.AddListener(Tutorial2);
                animator.Play("Stage2TutorialPart1");
                break;

            case 3:
                myUnityEvent.AddListener(Tutorial3);
                animator.Play("Stage3TutorialPart1");
                break;

            case 4:
                myUnityEvent.AddListener(Tutorial4);
                // From case 4 on, the tutorial numbers and animation names differ; each case
                // starts the first animator state of its chain.
                animator.Play("Stage6TutorialPart1");
                break;

            case 5:
                myUnityEvent.AddListener(Tutorial5);
                animator.Play("Stage7TutorialPart1");
                break;

            case 6:
                myUnityEvent.AddListener(Tutorial6);
                animator.Play("Stage9TutorialPart1");
                break;

            case 7:
                myUnityEvent.AddListener(Tutorial7);
                animator.Play("Stage20TutorialPart1");
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// This fills layerList for part 0, which the first step's unhighlight reads, and saves the
    /// light colour that EndTutorial later puts back.
    /// </summary>
    public void StartTutorial()
    {
        originalGlobalLightColor = originalGlobalLight.color;
        originalGlobalLight.color = targetGlobalLightColor;
        tutorialLight.SetActive(true);

        tutorialText.SetActive(true);
        if (tutorialStrings.Length > 0)
        {
            textMeshProUGUI.text = tutorialStrings[0];
        }

        HighlightGameObject();
    }

    private void HighlightGameObject()
    {
        // GetComponentsInChildren includes the object's own Transform, so each object's layer is
        // saved twice: an object with two children adds four entries.
        foreach (GameObject go in tutorialObjects[part].objectsToHighlight)
        {
            if (go != null)
            {
                layerList.Add(go.layer);
                Transform[] ts = go.GetComponentsInChildren<Transform>(true);
                for (int i = 0; i < ts.Length; i++)
                {
                    layerList.Add(ts[i].gameObject.layer);
                    ts[i].gameObject.layer = LayerMask.NameToLayer("Tutorial");
                }
                go.layer = LayerMask.NameToLayer("Tutorial");
            }

        }
    }

    /// <summary>
    /// Must run before part is advanced and replays the same traversal as HighlightGameObject,
    /// inactive children included, so children must not be added or removed in between or layers
    /// get restored to the wrong objects.
    /// </summary>
    private void UnhighlightGameObject()
    {
        // index walks layerList in the order it was filled, and the loop sets the root again from
        // its second saved entry.
        int index = 0;
        foreach (GameObject go in tutorialObjects[part].objectsToHighlight)
        {
            if (go != null)
            {
                go.layer = layerList[index++];
                Transform[] ts = go.GetComponentsInChildren<Transform>(true);
                for (int i = 0; i < ts.Length; i++)
                {
                    ts[i].gameObject.layer = layerList[index++];
                }

            }                
        }
        // Cleared so the next HighlightGameObject starts again at index zero.
        layerList.Clear();
    }

    private void EndTutorial()
    {
        // part is not incremented here, so the group restored is the one the last step
        // highlighted.
        UnhighlightGameObject();
        if (originalGlobalLight != null)
            originalGlobalLight.color = originalGlobalLightColor;
        if (tutorialLight != null)
            tutorialLight.SetActive(false);
        tutorialText.SetActive(false);
    }

    void Update()
    {
        // The event is null after a final step, which stops further polling.
        if (myUnityEvent != null)
            myUnityEvent.Invoke();
    }

    public bool GetCannotMove()
    {
        return cannotMove;
    }

    void Tutorial1()
    {
        // The first step of chain 1 waits for any occupant at play-grid cell (2, 6); each step
        // unhighlights before incrementing part, so the saved layers go back to the right group.
        if(tilemap.GetPlayGrid()[2, 6] != null)
        {
            myUnityEvent.RemoveListener(Tutorial1);
            myUnityEvent.AddListener(Tutorial1Part2);
            // This chain reads tutorialStrings up to index 2, so it needs at least three entries.
            textMeshProUGUI.text = tutorialStrings[1];
            UnhighlightGameObject();
            part++;
            HighlightGameObject();
            animator.Play("Stage1TutorialPart2");
        }
    }

    void Tutorial1Part2()
    {
        if (tilemap.GetPlayGrid()[5, 6] != null)
        {
            myUnityEvent.RemoveListener(Tutorial1Part2);
            textMeshProUGUI.text = tutorialStrings[2];
            UnhighlightGameObject();
            part++;
            HighlightGameObject();
            animator.Play("Stage1TutorialPart3");
            myUnityEvent.AddListener(Tutorial1Part3);
        }
    }


    void Tutorial1Part3()
    {
        if(tilemap.GetPlayGrid()[4, 2] != null)
        {
            myUnityEvent.RemoveListener(Tutorial1Part3);
            // Nulling the event inside its own invocation only affects later frames, and
            // deactivating the object also halts Update.
            myUnityEvent = null;
            gameObject.SetActive(false);
            EndTutorial();
        }
    }



    void Tutorial2()
    {
        if(tilemap.GetPlayGrid()[6, 7] != null)
        {
            myUnityEvent.RemoveListener(Tutorial2);
            myUnityEvent.AddListener(Tutorial2Part2);
            UnhighlightGameObject();
            part++;
            HighlightGameObject();
            animator.Play("Stage2TutorialPart2");
        }
    }

    void Tutorial2Part2()
    {
        if(tilemap.GetPlayGrid()[3, 3] != null)
        {
            myUnityEvent.RemoveListener(Tutorial2Part2);
            myUnityEvent = null;
            gameObject.SetActive(false);
            // Clears the movement lock, which can be set from the inspector.
            cannotMove = false;
            EndTutorial();
        }
    }

    void Tutorial3()
    {
        if(tilemap.GetPlayGrid()[4,3] != null)
        {
            myUnityEvent.RemoveListener(Tutorial3);
            myUnityEvent = null;
            gameObject.SetActive(false);
            cannotMove = false;
            EndTutorial();
        }
    }

    void Tutorial4()
    {
        // This is the one handler that checks the floor grid rather than the play grid.
        if(tilemap.GetFloorGrid()[0,5] != null)
        {
            myUnityEvent.RemoveListener(Tutorial4);
            myUnityEvent = null;
            gameObject.SetActive(false);
            EndTutorial();
        }
    }

    //-----------------------------------tutorial 5------------------------------------
    void Tutorial5()
    {
        if(tilemap.GetPlayGrid ()[2,2] != null)
        {
            myUnityEvent.RemoveListener(Tutorial5);
            myUnityEvent = null;
            gameObject.SetActive(false);
            EndTutorial();
            cannotMove = false;
        }
    }
	//-----------------------------------tutorial 6-------------------------------------
	void Tutorial6()
    {
        // GetType is an exact match, so the cell must hold something that is not exactly a
        // PlayerScript.
        if (tilemap.GetPlayGrid()[4,6] != null && tilemap.GetPlayGrid()[4,6].GetType() != typeof(PlayerScript))
        {
            myUnityEvent.RemoveListener(Tutorial6);
            myUnityEvent = null;
            gameObject.SetActive(false);
            cannotMove = false;
            EndTutorial();
        }
    }

    //-----------------------------------tutorial 7-------------------------------------
    void Tutorial7()
    {
        // Chain 7 switches the movement lock: on after step 1, off after step 2, on after step 3,
        // and off when it ends; it reads four strings.
        if (tilemap.GetPlayGrid()[2, 4] != null)
        {
            myUnityEvent.RemoveListener(Tutorial7);
            myUnityEvent.AddListener(Tutorial7Part2);
            textMeshProUGUI.text = tutorialStrings[1];
            UnhighlightGameObject();
            part++;
            HighlightGameObject(); 
            cannotMove = true;
            animator.Play("Stage20TutorialPart2");
        }
    }

    void Tutorial7Part2()
    {
        if (tilemap.GetPlayGrid()[2, 0] != null)
        {
            myUnityEvent.RemoveListener(Tutorial7Part2);
            textMeshProUGUI.text = tutorialStrings[2];
            UnhighlightGameObject();
            part++;
            HighlightGameObject();

            cannotMove = false;
            animator.Play("Stage20TutorialPart3");
            myUnityEvent.AddListener(Tutorial7Part3);
        }
    }

    void Tutorial7Part3()
    {
        if(tilemap.GetPlayGrid()[4, 4]!= null)
        {
            myUnityEvent.RemoveListener(Tutorial7Part3);
            textMeshProUGUI.text = tutorialStrings[3];
            UnhighlightGameObject();
            part++;
            HighlightGameObject();

            cannotMove = true;
            animator.Play("Stage20TutorialPart4");
            myUnityEvent.AddListener(Tutorial7Part4);
        }
    }

    void Tutorial7Part4()
    {
        // Same exact-type check as Tutorial6, here on cell (2, 4), which step 1 of this chain
        // already waited for.
        if (tilemap.GetPlayGrid()[2, 4] != null && tilemap.GetPlayGrid()[2,4].GetType() != typeof(PlayerScript))
        {
            myUnityEvent.RemoveListener(Tutorial7Part4);
            cannotMove = false;
            myUnityEvent = null;
            gameObject.SetActive(false);
            EndTutorial();
        }
    }
}
