/*
 * Maps each Uri to one asset in a dictionary. AddAsset overwrites an existing entry, and
 * Invalidate ignores a missing key.
 */
using System;
using System.Collections.Generic;

namespace CalvaVan.Utils
{
    public class UriAssetCache<T>
    {
        private Dictionary<Uri, T> _cache = new Dictionary<Uri, T>();

        public UriAssetCache()
        {

        }

        public bool HasAsset(Uri uri)
        {
            return _cache.ContainsKey(uri);
        }

        public T GetAsset(Uri uri)
        {
            // Throws KeyNotFoundException for an unknown URI, so callers check HasAsset first.
            return _cache[uri];
        }

        public void AddAsset(T asset, Uri uri)
        {
            _cache[uri] = asset;
        }

        public void Invalidate(Uri uri)
        {
            if (_cache.ContainsKey(uri))
            {
                _cache.Remove(uri);
            }
        }

        public void InvalidateAll()
        {
            _cache.Clear();
        }
    }
}
