using System.Collections.Generic;
using UnityEngine;

namespace Temple
{
    public static class CollectionExt
    {
        /// <summary>
        /// The element at index, with the index held inside the list: below 0 gives the first, past the end the last.
        /// </summary>
        public static T ElementAtClamped<T>(this IList<T> list, int index)
        {
            return list[Mathf.Clamp(index, 0, list.Count - 1)];
        }
    }
}
