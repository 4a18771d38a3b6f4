/*
 * Small extension helpers for transforms, lists and vectors.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static void DestroyAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so the loop never changes the children
            // it walks, and they still count until then.
            Object.Destroy(child.gameObject);
        }
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        // Position is a struct copy, so it is changed and written back as a whole.
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }
}

public static class ListExtensions
{
    /// <summary>
    /// Shuffles in place (Fisher-Yates), with the given random or else UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, System.Random random = null)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // j runs from 0 to i inclusive with either source, because Next's bound and Range's
            // int maximum are both exclusive. For three items, i=2 swaps with any of 0..2, then
            // i=1 with 0 or 1.
            int j = random != null ? random.Next(i + 1) : Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }

    public static T PickElement<T>(this IList<T> list)
    {
        // An empty list has no element to pick and throws.
        return list[Random.Range(0, list.Count)];
    }

    // For looping scrollers: the index wraps around the list.
    public static T ElementAtCycled<T>(this IList<T> list, int index)
    {
        // For a list of 3, index 7 gives 7 % 3 = 1.
        return list[index % list.Count];
    }
}

public static class Vector3Extensions
{
    public static Vector3 Clamp(this Vector3 v, Vector3 min, Vector3 max)
    {
        return new Vector3(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y), Mathf.Clamp(v.z, min.z, max.z));
    }
}
