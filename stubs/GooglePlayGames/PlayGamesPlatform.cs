// Stand-in for the Google Play Games plug-in: once activated, it shows a leaderboard kept by the
// Social stand-in of UnityEngine.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static bool _activated;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void Activate()
        {
            _activated = true;
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (!_activated)
            {
                Debug.LogError("PlayGamesPlatform is not activated.");
                return;
            }
            Social.ShowLeaderboard(leaderboardId);
        }
    }
}
