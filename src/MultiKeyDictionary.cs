/*
 * Two-level dictionary that maps a first key to an inner dictionary of second key to value.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    //indexer that creates the inner dictionary on first access
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            // Reading a missing first key adds an empty inner dictionary and returns it, rather
            // than throwing.
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());
             
            Dictionary<T2, T3> value;
            TryGetValue(key, out value);
            return value;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dict;
        TryGetValue(key1, out dict);
        // A missing first key gives false without creating an inner dictionary.
        if (dict is null)
            return false;

        return dict.ContainsKey(key2);
    }
}
