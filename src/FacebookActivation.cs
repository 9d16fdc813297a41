/*
 * Selects Facebook as the social channel on wake, unless a GameObject named "Facebook Manager"
 * exists. It selects Facebook again on each resume, which activates the app once more.
 */
using Core.Social;
using UnityEngine;

public class FacebookActivation : MonoBehaviour
{
    private void Awake()
    {
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        if (GameObject.Find("Facebook Manager") == null)
        {
            SocialManager.SelectSocialPlatform(Channel.FACEBOOK);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            SocialManager.SelectSocialPlatform(Channel.FACEBOOK);
        }
    }
}
