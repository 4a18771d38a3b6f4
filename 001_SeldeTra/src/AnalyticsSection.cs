/// <summary>
/// Sections and subsections of the app used by analytics, each enum starting with none.
/// </summary>
public enum AnalyticsSection
{
    none,
	home,
	account,
	reward,
	swords,
	maps,
	jobs,
	contacts,
	trophies,
	shop,
	games,
	collect,
	videos,
	settings,
}

public enum AnalyticsSubSection
{
    none,
    active_job,
    password,
    create,
}
