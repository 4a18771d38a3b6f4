/*
 * Opens and closes the inline web view together with its Unity scene: each open first loads the
 * browser scene, then shows the page sized to the rect given to SetBrowserRect.
 * OpenWithCachedFallback also checks reachability, serving a disk-cached copy when offline. Close
 * unloads the scene, and a sceneUnloaded handler closes the view however that scene unloads.
 */
using System;
using CalvaVan;
using CalvaVan.Utils;
using Common.Download;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Common.Browser
{
    public partial class BrowserController
    {
        private readonly SceneLoader _sceneLoader;
        private readonly InlineBrowser _inlineBrowser;
        private readonly WWWAdapter _wwwAdapter;
        private readonly DiskCache _diskCache;
        private readonly string _browserSceneName;

        private RectTransform _browserRect;
        private RSG.Promise _scenePromise;

        [Inject]
        public BrowserController(SceneLoader sceneLoader, AppSettings appSettings, InlineBrowser inlineBrowser, WWWAdapter wwwAdapter, DiskCache diskCache)
        {
            _sceneLoader = sceneLoader;
            _inlineBrowser = inlineBrowser;
            _wwwAdapter = wwwAdapter;
            _diskCache = diskCache;
            _browserSceneName = appSettings.BrowserScene;
            // The web view goes with its scene, also when an app launch (the error app) unloads it.
            SceneManager.sceneUnloaded += scene => { if (scene.name == _browserSceneName) _inlineBrowser.Close(); };
        }

        public void OpenWithCachedFallback(string url)
        {
            // new Uri throws on a malformed url before any scene loading, and the Uri is also the
            // disk cache key.
            var key = new Uri(url);
            LoadBrowserScene()
                .Then(() => _wwwAdapter.CheckReachability(url))
                .Done((reachable) =>
                {
                    Debug.LogFormat("{0} reachable: {1}", url, reachable);

                    // A cached copy is used only when the URL is unreachable, keeping its fragment
                    // on the local path. Otherwise, including when it is unreachable with nothing
                    // cached, the live URL opens and is fetched again into the cache without
                    // waiting.
                    if (!reachable && _diskCache.HasItem(key))
                    {
                        url = "file:///" + _diskCache.GetPathFromItem(key) + key.Fragment;
                    }
                    else
                    {
                        _wwwAdapter
                            .Fetch(url, true)
                            .Done(www => _diskCache.AddItem(key, www.bytes));
                    }

                    OpenInlineBrowser(url);
                });
        }

        public void Open(string url)
        {
            var key = new Uri(url);
            LoadBrowserScene()
                .Done(() => OpenInlineBrowser(url));
        }

        public void Close()
        {
            _scenePromise = null;
            _inlineBrowser.Close();
            SceneManager.UnloadScene(_browserSceneName);
        }

        public void SetBrowserRect(RectTransform rect)
        {
            _browserRect = rect;
        }

        private void OpenInlineBrowser(string url)
        {
            _inlineBrowser.SetUrl(url);
            if (_browserRect != null)
            {
                _inlineBrowser.MatchRectTransform(_browserRect);
            }
            _inlineBrowser.Open();
        }
    }
}
