/// <summary>
/// Kinds of content event for analytics, with none as the zero value.
/// </summary>
public enum AnalyticsContentType
{
	none,
	game_start,
	video_start,
	video_end,
}
