/*
 * Button that sets the text of its child Label and, when clicked, sends NextDialog to its
 * grandparent.
 */
using UnityEngine;

public class NextBtn : MonoBehaviour
{
    UILabel Lbl;
    void Awake()
    {
        Lbl = base.transform.Find("Label").GetComponent<UILabel>();
    }
	public void setText(string text){
		Lbl.text = text;
	}

    void OnClick()
    {
        base.transform.parent.transform.parent.SendMessage("NextDialog"); 
    }
}
