using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The saved lists are comma-separated strings. Empty entries are dropped, so "" splits to an
/// empty list and "a,,b" to two entries.
/// </summary>
public static class StringHelper
{
    public static List<string> GetSplitList(this string s, string separator)
    {
        return s.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public static string JoinList<T>(this IEnumerable<T> list, string separator)
    {
        return string.Join(separator, list);
    }
}
