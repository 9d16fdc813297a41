// Stand-in for the NGUI widgets the game names (UILabel, UISprite and its button): bare components
// that hold what the game sets and draw nothing. Written for this project, not NGUI's code.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    [SerializeField] private string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : MonoBehaviour { }

public class UIButtonNGUI : MonoBehaviour { }
