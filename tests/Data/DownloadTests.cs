using System;
using System.Collections;
using System.IO;
using CalvaVan.Utils;
using Common;
using Common.Download;
using GalnoRex;
using GalnoRex.Signals;
using RSG;
using SeldeTra.Stubs.GameServer;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;
using Zenject;

namespace SeldeTra.Tests.Data
{
    public class DownloadTests : IDisposable
    {
        // Stands where the program's GlobalInstaller stands: the coroutine host, with the web bindings of
        // CalvaVan/Common/GlobalInstaller.cs (InstallWebBindings) and the GalnoRex services they use.
        private class WebInstaller : MonoInstaller, ICoroutineProvider
        {
            public BackendSettings Settings;
            public Texture2D FallbackTexture;
            public Spinner SpinnerPrefab;

            public override void InstallBindings()
            {
                Container.Bind<ICoroutineProvider>().FromInstance(this);
                Container.Bind<Dispatcher>().ToSelf().FromGameObject().WithGameObjectName("[Dispatcher]").AsSingle().NonLazy();
                Container.Install<GalnoRexSignalsInstaller>();
                Container.Bind<BackendSettings>().FromInstance(Settings);
                Container.Bind<BackendService>().AsSingle();

                Container.Bind<IAssetDownloader<Texture2D>>().To<TextureDownloader>().AsSingle();
                Container.Bind<TextureDownloader.Settings>().FromInstance(new TextureDownloader.Settings { FallbackTexture = FallbackTexture });
                Container.BindAllInterfacesAndSelf<ImageDownloadSpinner>().To<ImageDownloadSpinner>().AsTransient();
                Container.Bind<ImageDownloadSpinner.Settings>().FromInstance(new ImageDownloadSpinner.Settings { SpinnerPrefab = SpinnerPrefab });
                Container.Bind<UriAssetCache<Promise<Texture2D>>>().AsSingle().WhenInjectedInto<IAssetDownloader<Texture2D>>();
                Container.Bind<DiskCache>().AsSingle().NonLazy();
                Container.Bind<WWWAdapter>().AsSingle();
            }

            Coroutine ICoroutineProvider.StartCoroutine(IEnumerator routine) => StartCoroutine(routine);
            void ICoroutineProvider.StopCoroutine(Coroutine routine) => StopCoroutine(routine);
        }

        private readonly GameServer _server = new GameServer(0);
        private readonly Texture2D _fallback = new Texture2D(2, 2);
        private readonly DiContainer _container;

        public DownloadTests()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("SELDETRA_DATA", Path.Combine(Path.GetTempPath(), "SeldeTra-download-" + Guid.NewGuid()));
            _server.Start();
            var installer = new GameObject("GlobalInstaller").AddComponent<WebInstaller>();
            installer.Settings = Resources.Load<BackendSettings>("BackendSettings");
            JsonUtility.FromJsonOverwrite("{\"_backendUrl\":\"" + _server.BaseUrl + "\"}", installer.Settings);
            installer.FallbackTexture = _fallback;
            installer.SpinnerPrefab = new GameObject("Spinner").AddComponent<Spinner>();
            _container = ProjectContext.Create(new MonoInstaller[] { installer }, null).Container;
        }

        public void Dispose()
        {
            ProjectContext.Reset();
            _server.Dispose();
        }

        private static T Settle<T>(IPromise<T> promise)
        {
            var result = default(T);
            var done = false;
            promise.Done(value => { result = value; done = true; });
            for (var i = 0; i < 500 && !done; i++)
            {
                EngineHost.Tick();
                System.Threading.Thread.Sleep(2);
            }
            Assert.True(done);
            return result;
        }

        // The bytes land in persistentDataPath/cache, written on a pool thread.
        private static void WaitForDisk(DiskCache diskCache, Uri uri)
        {
            for (var i = 0; i < 200 && !diskCache.HasItem(uri); i++)
            {
                System.Threading.Thread.Sleep(5);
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
            var fresh = _container.Instantiate<TextureDownloader>();
            var again = fresh.Download(uri);
            Assert.Equal(PromiseState.Resolved, ((Promise<Texture2D>)again).CurState);
            Assert.NotSame(_fallback, Settle(again));
        }

        [Fact]
        public void DownloadTo_ShowsTheSpinner_ThenTheTexture_OrTheFallbackOnError()
        {
            var spinner = _container.Resolve<ImageDownloadSpinner>();
            var image = new GameObject("Image").AddComponent<RawImage>();
            var broken = new GameObject("Broken").AddComponent<RawImage>();

            spinner.DownloadTo("landmark.png", image);
            spinner.DownloadTo(_server.BaseUrl + "api/v1/no-such-image.png", broken);
            Assert.False(image.enabled);
            Assert.NotNull(image.GetComponentInChildren<Spinner>());

            for (var i = 0; i < 500 && !(image.enabled && broken.enabled); i++)
            {
                EngineHost.Tick();
                System.Threading.Thread.Sleep(2);
            }
            EngineHost.Tick();
            Assert.True(image.enabled);
            Assert.NotNull(image.texture);
            Assert.NotSame(_fallback, image.texture);
            Assert.Null(image.GetComponentInChildren<Spinner>());
            Assert.Same(_fallback, broken.texture);
        }

        [Fact]
        public void PreCache_StoresTheBytesOnly_AndResolvesOnError()
        {
            // QuavaVioGlobalInstaller gives SyncDownloader this one instead of the TextureDownloader.
            var preCache = _container.Instantiate<PreCacheDownloader>();
            Assert.Null(Settle(preCache.Download("skin_top.png")));
            Assert.Null(Settle(preCache.Download(_server.BaseUrl + "api/v1/no-such-image.png")));

            var uri = new Uri(_server.BaseUrl + "uploads/skin_top.png");
            WaitForDisk(_container.Resolve<DiskCache>(), uri);
            _server.Dispose();
            Assert.NotSame(_fallback, Settle(_container.Resolve<IAssetDownloader<Texture2D>>().Download(uri)));
        }
    }
}
