/*
 * Exposes QuitGame, which closes the application through Application.Quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitGameScript : MonoBehaviour {
	public void QuitGame()
    {
        Application.Quit();
    }
}
