// Stand-in for the Google Play Games plug-in (sign-in service): activation and sign-out of the local
// player that UnityEngine.Social signs in.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            return Instance;
        }

        public void SignOut() { UnityEngine.Social.SignOut(); }

        internal static void ResetState() { Instance = null; }
    }
}
