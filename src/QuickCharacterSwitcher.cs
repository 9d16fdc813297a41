/*
 * Keeps the "CharacterGender" preference set. Start stores 0 when the key is missing, and
 * SwitchCharacterGender toggles the value and then reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class QuickCharacterSwitcher : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (!PlayerPrefs.HasKey("CharacterGender"))
        {
            PlayerPrefs.SetInt("CharacterGender", 0);
        }

	}

    public void SwitchCharacterGender()
    {
        // Only a stored 0 becomes 1; any other value, 1 or not, becomes 0.
        if (PlayerPrefs.GetInt("CharacterGender") == 0)
        {
            PlayerPrefs.SetInt("CharacterGender", 1);
        }
        else
        {
            PlayerPrefs.SetInt("CharacterGender", 0);
        }

        // Restart scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
