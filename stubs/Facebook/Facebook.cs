// Stand-in for the Facebook SDK (Facebook.Unity): sign-in is not available here, so Init succeeds at
// once and every login answers "not logged in". Not a rebuild of the SDK; written for this project
// from the game's own calls, not the SDK's code.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { }

    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        /// <summary>Always null: nobody is ever signed in here.</summary>
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        /// <summary>Initializes and calls back at once.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        /// <summary>Answers at once with a result that is not logged in.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null) callback(new LoginResult());
        }

        public static void LogOut() { }

        private sealed class LoginResult : ILoginResult { }
    }
}
