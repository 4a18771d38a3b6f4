/*
 * Provides extension methods that merge dictionaries and format dictionaries or sequences as
 * readable strings.
 */
using System.Collections.Generic;
using System.Linq;

public static class DictionaryExtensions
{
    public static void Merge<TKey, TValue> (this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
    {
        // If either side is null, Merge does nothing. On duplicate keys the value already in first
        // is kept, so merging {a=1} into {a=0} leaves a=0.
        if (second == null || first == null) return;

        foreach (var item in second)
            if (!first.ContainsKey(item.Key))
                first.Add(item.Key, item.Value);
    }

	public static string ToNiceString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
	{
        var ss = dictionary.Select(x => $"{x.Key} = {x.Value}").ToArray();

        // Produces a header with the entry count, then one "key = value" per line. An empty
        // dictionary gives "dictionary [0]" followed by a newline.
        return $"dictionary [{ss.Length}]\n{string.Join("\n", ss)}";
	}

	/// <summary>
	/// Produces the count and then the items joined by commas, e.g. "[3] 1, 2, 3".
	/// </summary>
	public static string ToNiceString<T>(this IEnumerable<T> items)
	{
        var ss = items.Select(x => $"{x}").ToArray();

        return $"[{ss.Length}] {string.Join(", ", ss)}";
	}
}
