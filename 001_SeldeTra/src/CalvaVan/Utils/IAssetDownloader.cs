/*
 * Promise-based download of one asset type, addressed either by Uri or by a file-or-URL string.
 */
using System;
using RSG;

namespace CalvaVan.Utils
{
    public interface IAssetDownloader<TAssetType>
    {
        IPromise<TAssetType> Download(Uri uri);
        IPromise<TAssetType> Download(string fileOrUrl);
    }
}
