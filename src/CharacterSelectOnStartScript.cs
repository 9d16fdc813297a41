using UnityEngine;

public class CharacterSelectOnStartScript : MonoBehaviour
{
    [SerializeField] GameObject characterPopup;

    // Start is called before the first frame update
    void Start()
    {
        // The -1 default marks that no character has been saved yet; the popup stays up until one
        // is.
        int savedGender = PlayerPrefs.GetInt("CharacterGender", -1);

        if(savedGender >= 0 )
        {
            characterPopup.SetActive(false);
        }
    }
}
