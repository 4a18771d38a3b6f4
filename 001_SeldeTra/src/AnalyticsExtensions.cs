public static class AnalyticsExtensions 
{
	/// <summary>
	/// Replaces each underscore in the value's name with a space 
	/// </summary>
	/// <returns>The name with spaces instead of underscores.</returns>
	/// <param name="value">Value.</param>
	public static string ToLabel(this AnalyticsSubSection value)
	{
		// Underscores in enum names stand in for spaces in the analytics labels, for example
		// active_job becomes "active job".
		var ss = value.ToString();
		return ss.Replace("_"," ");
	}

	/// <summary>
	/// Adds the "adbp:" prefix, so none becomes "adbp:none" and video_start becomes "adbp:video
	/// start".
	/// </summary>
	public static string ToLabel(this AnalyticsContentType value)
	{
		var ct = value.ToString();
		return string.Format("adbp:{0}", ct.Replace("_"," "));
	}
}
