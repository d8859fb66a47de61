/// <summary>
/// Google Play Games sign-in state shared between screens.
/// </summary>
public static class GooglePGSHelper
{
    /// <summary>
    /// Set when the leaderboard was asked for before sign-in, so it opens once login succeeds.
    /// </summary>
    public static bool ShowLeaderboardAfterLogin;
}
