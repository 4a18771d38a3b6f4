/*
 * Tests the texture download path against a local stub game server: a downloader that fetches once
 * and then answers from its memory and disk caches, clearing the disk cache, a spinner that shows
 * while an image loads, and a pre-cache downloader that only stores bytes. Each test builds a new
 * device, then starts the server and the app container, and Dispose stops the app before the
 * server. Disk writes finish in the background, so tests poll with WaitForDisk before relying on
 * them. Several tests dispose the server mid-test, so later results can only come from a cache.
 */
using System;
using System.IO;
using System.Threading;
using Common.Download;
using GalnoRex;
using RSG;
using SeldeTra.Stubs.GameServer;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Data
{
    public class DownloadTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);
        private readonly DiContainer _container;
        private readonly Texture2D _fallback;

        // A new device: the disk cache is empty.
        public DownloadTests()
        {
            NewDevice();
            _server.Start();
            _container = App.Start(_server);
            // Failed downloads end with this fallback texture, so later NotSame and Same checks
            // against it tell a real image from an error.
            _fallback = _container.Resolve<TextureDownloader.Settings>().FallbackTexture;
            Assert.NotNull(_fallback);
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        // The bytes land in persistentDataPath/cache, written on a pool thread.
        private static void WaitForDisk(DiskCache diskCache, Uri uri)
        {
            // Polls at most 200 times, 5 ms apart, about one second in all, because HasItem turns
            // true only after the background write; the File.Exists check then fails the test if
            // the file never appeared.
            for (var i = 0; i < 200 && !diskCache.HasItem(uri); i++)
            {
                Thread.Sleep(5);
            }
            Assert.True(File.Exists(diskCache.GetPathFromItem(uri)));
        }

        [Fact]
        public void Download_FetchesOnce_ThenServesFromMemoryAndDiskCache()
        {
            var downloader = _container.Resolve<IAssetDownloader<Texture2D>>();
            var diskCache = _container.Resolve<DiskCache>();
            var uri = new Uri(_server.BaseUrl + "uploads/sword.png");

            // Asked twice while pending: one request, one promise (UriAssetCache).
            var first = downloader.Download("sword.png");
            Settle(_container.Resolve<BackendService>().GetBackendConfig());
            Assert.Same(downloader.Download(uri), downloader.Download(uri));
            var texture = Settle(first);
            Assert.NotSame(_fallback, texture);
            Assert.Equal(1, texture.width);

            WaitForDisk(diskCache, uri);

            // With the server gone, a new downloader over the same DiskCache still gets the image, at once.
            _server.Dispose();
            // Instantiate builds a separate downloader that shares the container's DiskCache, so
            // with the server gone the image can only come from disk.
            var fresh = _container.Instantiate<TextureDownloader>();
            var again = fresh.Download(uri);
            // Resolved straight after the call, before any Settle or tick, shows the disk hit
            // needs no request.
            Assert.Equal(PromiseState.Resolved, ((Promise<Texture2D>)again).CurState);
            Assert.NotSame(_fallback, Settle(again));
        }

        [Fact]
        public void ClearDiskCache_DropsTheItems_AndTheNextDownloadIsCachedAgain()
        {
            var diskCache = _container.Resolve<DiskCache>();
            var uri = new Uri(_server.BaseUrl + "uploads/sword.png");
            Settle(_container.Resolve<IAssetDownloader<Texture2D>>().Download(uri));
            WaitForDisk(diskCache, uri);

            diskCache.ClearDiskCache();
            Assert.False(diskCache.HasItem(uri));
            // A new downloader is used so the first one's memory cache cannot answer and the bytes
            // must be fetched and written again.
            Settle(_container.Instantiate<TextureDownloader>().Download(uri));
            WaitForDisk(diskCache, uri);
        }

        [Fact]
        public void DownloadTo_ShowsTheSpinner_ThenTheTexture_OrTheFallbackOnError()
        {
            var spinner = _container.Resolve<ImageDownloadSpinner>();
            var image = new GameObject("Image").AddComponent<RawImage>();
            var broken = new GameObject("Broken").AddComponent<RawImage>();

            spinner.DownloadTo("landmark.png", image);
            // The stub serves no such path, so this image takes the error branch.
            spinner.DownloadTo(_server.BaseUrl + "api/v1/no-such-image.png", broken);
            Assert.False(image.enabled);
            Assert.NotNull(image.GetComponentInChildren<Spinner>());

            Until(() => image.enabled && broken.enabled);
            // One more tick after both images are enabled lets pending engine work run, so the
            // spinner is checked only after it has been removed.
            EngineHost.Tick();
            Assert.True(image.enabled);
            Assert.NotNull(image.texture);
            Assert.NotSame(_fallback, image.texture);
            // Passing true also finds inactive children, so this proves the spinner is gone rather
            // than hidden.
            Assert.Null(image.GetComponentInChildren<Spinner>(true));
            Assert.Same(_fallback, broken.texture);
        }

        [Fact]
        public void PreCache_StoresTheBytesOnly_AndResolvesOnError()
        {
            // QuavaVioGlobalInstaller gives SyncDownloader this one instead of the TextureDownloader.
            var preCache = _container.Instantiate<PreCacheDownloader>();
            // Both a real image and a missing one resolve to null, so success and error look the
            // same to the caller.
            Assert.Null(Settle(preCache.Download("skin_top.png")));
            Assert.Null(Settle(preCache.Download(_server.BaseUrl + "api/v1/no-such-image.png")));

            var uri = new Uri(_server.BaseUrl + "uploads/skin_top.png");
            WaitForDisk(_container.Resolve<DiskCache>(), uri);
            _server.Dispose();
            // With the server disposed, a texture can only come from the bytes the pre-cache left
            // on disk.
            Assert.NotSame(_fallback, Settle(_container.Resolve<IAssetDownloader<Texture2D>>().Download(uri)));
        }
    }
}
