/*
 * Turns a path or URL into a Texture2D. It loads from the disk cache when the URI is there, and
 * otherwise from the network, writing the fetched bytes to disk. A relative path is first joined
 * to the upload base URL from the backend config. While a load is pending, its promise sits in the
 * URI-keyed promise cache, so concurrent requests for the same URI share it. Empty input and load
 * failures resolve to the configured fallback texture instead of rejecting.
 */
using System;
using RSG;
using CalvaVan.Utils;
using GalnoRex;
using UnityEngine;

namespace Common.Download
{
    public sealed class TextureDownloader : IAssetDownloader<Texture2D>
    {
        [Serializable]
        public class Settings
        {
            public Texture2D FallbackTexture;
        }

        private readonly UriAssetCache<Promise<Texture2D>> _promiseCache;
        private readonly WWWAdapter _wwwAdapter;
        private readonly DiskCache _diskCache;
        private readonly BackendService _backendService;
        private readonly Texture2D _fallbackTexture;

        public TextureDownloader(UriAssetCache<Promise<Texture2D>> promiseCache, WWWAdapter wwwAdapter, DiskCache diskCache, BackendService backendService, Settings settings)
        {
            _promiseCache = promiseCache;
            _wwwAdapter = wwwAdapter;
            _diskCache = diskCache;
            _backendService = backendService;
            _fallbackTexture = settings.FallbackTexture;
        }

        public IPromise<Texture2D> Download(string fileOrUrl)
        {
            if (string.IsNullOrEmpty(fileOrUrl))
            {
                return Promise<Texture2D>.Resolved(_fallbackTexture);
            }

            // A rejected config fetch, or an exception while building the Uri from a malformed
            // joined string, is turned into the fallback texture by the following Then.
            return _backendService.GetBackendConfig()
                .Then(cfg =>
                {
                    // For example the relative path avatars/a.png becomes base_url_uploads +
                    // avatars/a.png, while an absolute URL is used unchanged.
                    var url = Uri.IsWellFormedUriString(fileOrUrl, UriKind.Absolute) ? fileOrUrl : cfg.Urls.base_url_uploads + fileOrUrl;
                    var uri = new Uri(url);
                    return Download(uri);
                })
                .Then(texture => Promise<Texture2D>.Resolved(texture), ex => Promise<Texture2D>.Resolved(_fallbackTexture))
                .WithName("Download " + fileOrUrl);
        }

        public IPromise<Texture2D> Download(Uri uri)
        {
            if (uri == null)
            {
                return Promise<Texture2D>.Resolved(_fallbackTexture);
            }

            if (_promiseCache.HasAsset(uri))
            {
                return _promiseCache.GetAsset(uri);
            }

            var promise = new Promise<Texture2D>();
            // Registered before the load starts, so a second call for the same URI during the load
            // gets this same promise.
            _promiseCache.AddAsset(promise, uri);

            if (_diskCache.HasItem(uri))
            {
                GetTextureFromDisk(uri, promise);
            }
            else
            {
                GetTextureFromWeb(uri, promise);
            }

            return promise;
        }

        /// <summary>
        /// Whatever the outcome, Finally drops the cache entry, so a later call starts a fresh disk
        /// or web load instead of reusing this promise.
        /// </summary>
        private void GetTextureFromWeb(Uri uri, IPendingPromise<Texture2D> promise)
        {
            // signalOnError is false, so a failed texture fetch raises no network error signal and
            // resolves to the fallback instead.
            _wwwAdapter.Fetch(uri, signalOnError: false)
                .Then(www =>
                {
                    _diskCache.AddItem(uri, www.bytes);
                    var texture = www.textureNonReadable;
                    texture.wrapMode = TextureWrapMode.Repeat;
                    promise.Resolve(texture);
                })
                .Catch(ex =>
                {
                    promise.Resolve(_fallbackTexture);
                })
                .Finally(() => _promiseCache.Invalidate(uri));
        }

        private void GetTextureFromDisk(Uri uri, IPendingPromise<Texture2D> promise)
        {
            _diskCache.GetItem(uri)
                .Then(bytes =>
                {
                    // The 2x2 size is a placeholder, because LoadImage resizes the texture to the
                    // decoded image.
                    var texture = new Texture2D(2, 2, TextureFormat.DXT5, false);
                    texture.LoadImage(bytes, markNonReadable: true);
                    texture.wrapMode = TextureWrapMode.Repeat;
                    promise.Resolve(texture);
                })
                .Catch(ex =>
                {
                    promise.Resolve(_fallbackTexture);
                })
                .Finally(() => _promiseCache.Invalidate(uri));
        }
    }
}
