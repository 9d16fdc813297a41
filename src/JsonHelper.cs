using System;
using UnityEngine;

/// <summary>
/// Reads a top-level JSON array, which JsonUtility cannot take on its own, by wrapping it in an
/// object first.
/// </summary>
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
        return wrapper.Items;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
