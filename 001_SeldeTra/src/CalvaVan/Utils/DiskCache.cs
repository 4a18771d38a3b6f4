/*
 * Keeps downloaded bytes as flat files in a "cache" folder under persistent data, with one file
 * per URI named by its escaped path. PreCacheItems seeds the folder from bundled text assets, and
 * AddItem writes in the background. GetItem and GetItemAsText read back as already-settled
 * promises. PurgeCache trims the folder by last access time once it passes the size cap.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CalvaVan.Utils;
using RSG;
using UnityEngine;

namespace Common.Download
{
    public class DiskCache
    {
        private const long _maxSize = 100 * 1024 * 1024; // 100 mb
        private string _cachePath;

        public DiskCache()
        {
            _cachePath = GetCacheDirectory();
        }

        public IPromise PreCacheItems()
        {
            var assets = Resources.LoadAll("PreCache", typeof(TextAsset)).Select(o => o as TextAsset);
            foreach (var asset in assets)
            {
                if (asset == null)
                {
                    continue;
                }

                var uri = UriFromFileName(asset.name);
                // A bundled copy never overwrites a file that already exists on disk.
                if (!HasItem(uri))
                {
                    AddItem(uri, asset.bytes);
                }
            }

            // Resolved at once; the writes queued by AddItem may still be running.
            return Promise.Resolved();
        }

        public void AddItem(Uri uri, byte[] bytes)
        {
            var path = FilePathFromUri(uri);

            // The write runs on a pool thread, so a HasItem or GetItem called straight after may
            // not see the file yet; write errors are only logged.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    File.WriteAllBytes(path, bytes);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        public void Invalidate(Uri uri)
        {
            if (!HasItem(uri))
            {
                return;
            }

            try
            {
                var file = FilePathFromUri(uri);
                File.Delete(file);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public bool HasItem(Uri uri)
        {
            var file = FilePathFromUri(uri);
            return File.Exists(file);
        }

        public void PurgeCache()
        {
            var delta = IOUtils.GetDirectorySize(GetCacheDirectory());
            // Example: a 110 MB folder is over the cap, so its least recently accessed files are
            // removed one by one until the running total drops below 100 MB.
            if (delta > _maxSize)
            {
                Debug.LogFormat("Cache maxsize exceeded: {0}/{1}", delta, _maxSize);

                DirectoryInfo di = new DirectoryInfo(GetCacheDirectory());
                di.Refresh();

                var files = di.GetFiles().OrderBy(f => f.LastAccessTime);

                foreach (var fileInfo in files)
                {
                    Debug.LogFormat("File {0}\tCreated: {1}\tAccess: {2}", fileInfo.Name.Substring(0, Math.Min(10, fileInfo.Name.Length)),
                        fileInfo.CreationTime, fileInfo.LastAccessTime);
                    try
                    {
                        // The file name is unescaped back into a relative URI so Invalidate can
                        // rebuild the cache path from it.
                        Invalidate(UriFromPath(fileInfo.Name));
                        delta -= fileInfo.Length;
                    }
                    catch (IOException e)
                    {
                        Debug.LogException(e);
                    }

                    if (delta < _maxSize)
                    {
                        break;
                    }
                }
            }
        }

        public void ClearDiskCache()
        {
            try
            {
                Directory.Delete(GetCacheDirectory(), true);
            }
            catch (IOException e)
            {
                Debug.LogException(e);
            }
            // Made again at once: AddItem writes into it without asking for it.
            GetCacheDirectory();
        }

        public IPromise<byte[]> GetItem(Uri uri)
        {
            var promise = new Promise<byte[]>();

            // Reading is synchronous; a missing or unreadable file gives a rejected promise rather
            // than a thrown exception.
            try
            {
                var file = FilePathFromUri(uri);
                var bytes = File.ReadAllBytes(file);
                promise.Resolve(bytes);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }

            return promise;
        }

        public IPromise<string> GetItemAsText(Uri uri)
        {
            var promise = new Promise<string>();

            try
            {
                var file = FilePathFromUri(uri);
                var text = File.ReadAllText(file);
                promise.Resolve(text);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }

            return promise;
        }

        public string GetPathFromItem(Uri uri)
        {
            return FilePathFromUri(uri);
        }

        private string FilePathFromUri(Uri uri)
        {
            string path = uri.IsAbsoluteUri ? uri.LocalPath : uri.ToString();
            return Path.Combine(_cachePath, Uri.EscapeDataString(path));
        }

        private Uri UriFromPath(string path)
        {
            string fileName = Path.GetFileName(path);
            return UriFromFileName(fileName);
        }

        private Uri UriFromFileName(string filename)
        {
            // Undoes the escaping that FilePathFromUri applies to turn a URI into a file name.
            return new Uri(Uri.UnescapeDataString(filename), UriKind.Relative);
        }

        private string GetCacheDirectory()
        {
            string cacheDirectory = Path.Combine(Application.persistentDataPath, "cache");
            // Creates the folder when it is missing, so callers can write into the returned path.
            if (!Directory.Exists(cacheDirectory))
            {
                Directory.CreateDirectory(cacheDirectory);
            }

            return cacheDirectory;
        }
    }
}
