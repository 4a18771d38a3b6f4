using System;
using Common.Download;

namespace Common
{
	[Serializable]
	public class TextureDownloaderSettingsOverride : SettingsOverride<TextureDownloader.Settings>
	{
	}
}
