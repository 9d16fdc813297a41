/*
 * Loads the RPGDialog prefab from Resources, spawns it as a child of this object, and then starts
 * this object's AudioSource.
 */
using UnityEngine;

public class GameTutorialExample : MonoBehaviour
{
	private RPGDialog dialog;
    private int totalDialogs;
    private int currentText;


	void Start ()
	{
        dialog = Instantiate<RPGDialog>((RPGDialog)Resources.Load("RPGDialog", typeof(RPGDialog)),new Vector3(-299, -299, -299),Quaternion.identity);
		dialog.transform.parent = this.transform;

		// Scale and position are set after parenting, so the dialog sits exactly at this object's
		// origin.
		dialog.transform.localScale = new Vector3(1, 1, 1);
		dialog.transform.localPosition = new Vector3(0, 0, 0);
		dialog.name = "RPGDialog";

        GetComponent<AudioSource>().Play();
	}


}
