namespace GalnoRex.Content
{
    /// <summary>
    /// The kinds of content the server serves; the names are the wire names (content paths, reward
    /// and related-item types).
    /// </summary>
    public enum ContentType
    {
        none,
        achievement,
        app_translation,
        character,
        character_video,
        community_game,
        credit,
        daily_reward,
        episode,
        game,
        game_event,
        job,
        map_location,
        map_location_item,
        reward_collection,
        reward_collection_skin,
        reward_collection_upgrade,
        story,
        sword,
        time_game,
        trophy,
        tutorial_video,
        video_start
    }
}
