// Stand-in of the Play Games plugin (not its code), a sign-in service that is not rebuilt: sign-in
// always succeeds, and leaderboards are kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        private bool signedIn;

        public ILocalUser localUser => this;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        // Makes Play Games the platform that Social's calls go to.
        public static void Activate()
        {
            Social.Active = instance ??= new PlayGamesPlatform();
        }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Console.WriteLine("Play Games: signed in");
            callback(true);
        }

        // Keeps the best score of each leaderboard, for a signed-in user only.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn)
            {
                Console.WriteLine($"Play Games: score {score} refused, not signed in");
                callback(false);
                return;
            }
            bestScores[board] = Math.Max(score, bestScores.GetValueOrDefault(board, long.MinValue));
            Console.WriteLine($"Play Games: score {score} reported to {board}, best {bestScores[board]}");
            callback(true);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    // Nothing of the plugin's nearby connections is called; a namespace needs a type to be seen.
    public static class Nearby { }
}
