/*
 * Plays the male or female run animation on this object's Animator according to the saved
 * CharacterGender preference. The value 0, which is also returned when the key is unset, selects
 * male. Each frame compares the saved value with the last one seen and replays the animation when
 * it changes.
 */
using UnityEngine;

public class CharacterInLoadingPageScript : MonoBehaviour
{
    private Animator anim;
    private int characterGender;


    // Start is called before the first frame update
    void Start()
    {
        anim = this.gameObject.GetComponent<Animator>();


        characterGender = PlayerPrefs.GetInt("CharacterGender");

        PlayAppropriateAnimation();
    }

    // Update is called once per frame
    void Update()
    {
        if (characterGender != PlayerPrefs.GetInt("CharacterGender"))
        {
            PlayAppropriateAnimation();
            characterGender = PlayerPrefs.GetInt("CharacterGender");
        }
    }

    private void PlayAppropriateAnimation()
    {
        if (PlayerPrefs.GetInt("CharacterGender") == 0)
        {
            anim.Play("MaleCharacterRun");
        }
        else
        {
            anim.Play("FemaleCharacterRun");
        }
    }
}
