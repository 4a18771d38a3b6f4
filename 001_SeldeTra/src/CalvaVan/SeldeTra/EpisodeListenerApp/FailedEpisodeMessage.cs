/*
 * Holds fixed string codes for failed-episode outcomes as constants, so every comparison and
 * assignment uses one spelling.
 */
namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public static class FailedEpisodeMessage
    {
        public const string None = "None";
        public const string Serialize = "Serialize";
        public const string Multiple = "Multiple";
        public const string WaitDay = "WaitDay";
        public const string NoMic = "NoMic";
    }
}
