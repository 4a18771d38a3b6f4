/*
 * Lists the game server's endpoint paths as constants, grouped by feature: config and content,
 * jobs, time games, community games, shop purchases and ad rewards, reward collections, and
 * unlocks or visits of game content.
 */
namespace GalnoRex.Backbone
{
    /// <summary>
    /// The game server's paths, relative to BackendSettings.BackendUrl. GETs take no body; every POST
    /// sends its arguments as a JSON object.
    /// </summary>
    public static class BackendPaths
    {
        /// <summary>
        /// InternetReachabilityChecker fetches this path to tell whether the server answers. None
        /// of these paths starts with a slash; when resolved against BackendUrl with Uri, a leading
        /// slash would drop the base URL's own path.
        /// </summary>
        public const string Config = "api/v1/config";
        public const string CountryConfig = "api/v1/country-config";
        /// <summary>
        /// The {type} segment is a placeholder for a content type name, not a literal part of the
        /// path.
        /// </summary>
        public const string Content = "api/v1/content/{type}";
        public const string Me = "api/v1/me";

        /// <summary>
        /// Jobs, time games and community games each have their own start and complete paths; only
        /// jobs and time games also have stop.
        /// </summary>
        public const string JobStart = "api/v1/job/start";
        public const string JobStop = "api/v1/job/stop";
        public const string JobComplete = "api/v1/job/complete";
        public const string JobCompleteTask = "api/v1/job/complete-task";

        public const string TimeGameStart = "api/v1/time-game/start";
        public const string TimeGameStop = "api/v1/time-game/stop";
        public const string TimeGameComplete = "api/v1/time-game/complete";
        /// <summary>
        /// Time and community games can each be shortened either with an ad or with credits.
        /// </summary>
        public const string TimeGameShortenWithAd = "api/v1/time-game/shorten-with-ad";
        public const string TimeGameShortenWithCredits = "api/v1/time-game/shorten-with-credits";

        public const string CommunityGameStart = "api/v1/community-game/start";
        public const string CommunityGameComplete = "api/v1/community-game/complete";
        public const string CommunityGameShortenWithAd = "api/v1/community-game/shorten-with-ad";
        public const string CommunityGameShortenWithCredits = "api/v1/community-game/shorten-with-credits";

        /// <summary>
        /// Purchases sit under shop, next to the two ad-reward paths.
        /// </summary>
        public const string BuySword = "api/v1/shop/sword";
        public const string BuyRewardCollection = "api/v1/shop/reward-collection";
        public const string BuyRewardCollectionUpgrade = "api/v1/shop/reward-collection-upgrade";
        public const string SwordFromAd = "api/v1/shop/sword-from-ad";
        public const string CreditsFromAd = "api/v1/shop/credits-from-ad";

        public const string RewardCollectionOpen = "api/v1/reward-collection/open";
        public const string RewardCollectionUpgradeFromAd = "api/v1/reward-collection-upgrade/from-ad";
        public const string DailyRewardGet = "api/v1/daily-reward/get";

        public const string TrophyUnlock = "api/v1/trophy/unlock";
        public const string AchievementUnlock = "api/v1/achievement/unlock";
        public const string StoryCreate = "api/v1/story/create";
        public const string CharacterVideoWatch = "api/v1/character-video/watch";
        public const string CharacterMeet = "api/v1/character/meet";
        public const string MapLocationVisit = "api/v1/map-location/visit";
        public const string EpisodeIdentify = "api/v1/episode/identify";
    }
}
