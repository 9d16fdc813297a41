using UnityEngine;
using TMPro;

public class NumberOfMovesTakenDisplayScript : MonoBehaviour
{
    private ScoreScript scoreScript;
    [SerializeField]
    private TextMeshProUGUI text;

    public NumberOfMovesTakenDisplayScript()
    {

    }
    // Use this for initialization
    void Start()
    {
        scoreScript = FindObjectOfType<ScoreScript>();
    }

    // Update is called once per frame
    void Update()
    {
        // The text is refreshed every frame from the score, which needs a ScoreScript in the
        // scene.
        text.text = scoreScript.movesTaken.ToString();
    }
}
