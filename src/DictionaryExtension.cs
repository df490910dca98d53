using System.Collections.Generic;

// Typed reads from the dictionaries that JSON parsing gives (MiniJSON, Facebook results).
public static class DictionaryExtension
{
    // True when the key holds a value of type T.
    public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
    {
        object obj;
        if (dictionary.TryGetValue(key, out obj) && obj is T)
        {
            value = (T)obj;
            return true;
        }
        value = default(T);
        return false;
    }
}
