/*
 * Fetches a URL as a promised DownloadResult; by default, signalOnError is true for both
 * overloads.
 */
using System;
using RSG;

namespace Common.Download
{
	public interface IFileDownloader
	{
		IPromise<DownloadResult> Fetch(string url, bool signalOnError = true);
		IPromise<DownloadResult> Fetch(Uri url, bool signalOnError = true);
	}
}
