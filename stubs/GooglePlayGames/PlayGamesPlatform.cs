// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): the sign-in service is not here.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public bool IsAuthenticated()
        {
            return false;
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("PlayGamesPlatform.ShowLeaderboardUI(" + leaderboardId + "): no Google Play Games service here.");
        }
    }
}
