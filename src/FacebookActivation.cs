using Core.Social;
using UnityEngine;

public class FacebookActivation : MonoBehaviour
{
    private void Awake()
    {
        // Destroy takes effect at the end of the frame, so a duplicate still runs the rest of
        // Awake.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        GameObject go1 = GameObject.Find("Facebook Manager");
        if (go1 == null)
        {
            SocialManager.SelectSocialPlatform(Channel.FACEBOOK);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Runs on every resume, so the app is activated again each time.
        if (!pauseStatus)
        {
            SocialManager.SelectSocialPlatform(Channel.FACEBOOK);
        }
    }
}
