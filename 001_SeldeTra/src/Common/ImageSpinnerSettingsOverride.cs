using System;
using Common.Download;

namespace Common
{
	[Serializable]
	public class ImageSpinnerSettingsOverride : SettingsOverride<ImageDownloadSpinner.Settings>
	{
	}
}
