/*
 * Keeps the chosen login channel and, for Facebook, drives the Facebook SDK to initialise,
 * activate the app, log in and log out. Instance is the most recently woken SocialManager, kept
 * across scene loads, and the static methods depend on it existing. SelectSocialPlatform stores
 * the channel that Logout later acts on. FacebookLogin stores the access token that Token exposes.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Social
{
    public class SocialManager : MonoBehaviour
    {
        private static SocialManager _instance;
        public static SocialManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Static, so the token outlives any one instance. It stays null until a Facebook login
        /// succeeds and keeps its last value after a failed login.
        /// </summary>
        private static string _token;
        public static string Token
        {
            get
            {
                return _token;
            }
        }

        private Channel _selectedChannel;

        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        public static void SelectSocialPlatform(Channel socialChannel)
        {
            _instance._selectedChannel = socialChannel;
            switch (socialChannel)
            {
                case Channel.INTERNAL:
                    break;
                case Channel.FACEBOOK:
                    _instance.FacebookSelected();
                    break;
                case Channel.GOOGLE:
                    break;
                default:
                    break;
            }
        }

        private void FacebookSelected()
        {
            // Initialisation is asynchronous, so activation waits for the Init callback and runs
            // only if Init succeeded.
            if (!FB.IsInitialized)
            {
                FB.Init(() => {
                    if (FB.IsInitialized)
                    {
                        FB.ActivateApp();
                    }
                });
            }
            else
            {
                FB.ActivateApp();
            }
        }

        public void FacebookLogin()
        {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, result =>
            {
                if (FB.IsLoggedIn)
                {
                    _token = AccessToken.CurrentAccessToken.TokenString;
                }
            });
        }

        public static void Logout()
        {
            switch (_instance._selectedChannel)
            {
                case Channel.INTERNAL:
                    break;
                case Channel.FACEBOOK:
                    FB.LogOut();
                    break;
                case Channel.GOOGLE:
                    break;

            }
        }
    }
}
