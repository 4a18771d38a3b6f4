/*
 * Downloads an asset of a chosen type from a string path or Uri, returning a promise.
 */
using System;
using RSG;

namespace Common.Download
{
	public interface IAssetDownloader<TAssetType>
	{
		IPromise<TAssetType> Download(string fileOrUrl);
		IPromise<TAssetType> Download(Uri uri);
	}
}
