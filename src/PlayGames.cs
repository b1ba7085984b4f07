/*
 * Sets up Google Play Games with a default client configuration, activates it as the Social
 * platform, and signs the local user in on Start; a static helper reports scores to a leaderboard.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayGames : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().
        Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        SignIn();
    }

    private void SignIn() 
    {
        // The callbacks for sign-in and score reporting ignore the success flag.
        Social.localUser.Authenticate((bool success) => 
        {});
    }

    public static void AddScoreToLeaderboard(string leaderboardId, long score) 
    {
        Social.ReportScore(score, leaderboardId, (bool success) => 
        {});
    }
}
