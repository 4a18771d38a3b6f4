using System;
using CalvaVan.Utils;
using GalnoRex;
using RSG;
using UnityEngine;

namespace Common.Download
{
	/// <summary>
	/// Fills the disk cache ahead of use: the bytes are stored and no texture is made, so every
	/// promise resolves with null. A failed download resolves too, quietly.
	/// </summary>
	public sealed class PreCacheDownloader : IAssetDownloader<Texture2D>
	{
		private readonly WWWAdapter _wwwAdapter;
		private readonly DiskCache _diskCache;
		private readonly BackendService _backendService;

		public PreCacheDownloader(WWWAdapter wwwAdapter, DiskCache diskCache, BackendService backendService)
		{
			_wwwAdapter = wwwAdapter;
			_diskCache = diskCache;
			_backendService = backendService;
		}

		public IPromise<Texture2D> Download(string fileOrUrl)
		{
			if (string.IsNullOrEmpty(fileOrUrl))
			{
				return Promise<Texture2D>.Resolved(null);
			}

			// Same rule as TextureDownloader: a relative path lies under the uploads base URL.
			return _backendService.GetBackendConfig()
				.Then(cfg => Download(new Uri(Uri.IsWellFormedUriString(fileOrUrl, UriKind.Absolute) ? fileOrUrl : cfg.Urls.base_url_uploads + fileOrUrl)));
		}

		public IPromise<Texture2D> Download(Uri uri)
		{
			if (_diskCache.HasItem(uri))
			{
				return Promise<Texture2D>.Resolved(null);
			}

			var promise = new Promise<Texture2D>();
			_wwwAdapter.Fetch(uri, signalOnError: false)
				.Catch(ex => promise.Resolve(null))
				.Then(www =>
				{
					_diskCache.AddItem(uri, www.bytes);
					promise.Resolve(null);
				});
			return promise;
		}
	}
}
