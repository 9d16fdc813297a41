/*
 * Adds a RandomItem extension that picks a uniformly random element of an IList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generically Extended List
/// </summary>
public static class ListExtensionMethod
{
    public static T RandomItem<T>(this IList<T> list)
    {
        if (list.Count == 0) throw new IndexOutOfRangeException("Cannot select a random item from an empty list");
        // The integer overload of Random.Range excludes its upper bound, so the index stays
        // between 0 and Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
