using System.Collections.Generic;

namespace LormeRen
{
    /// <summary>
    /// The separator-less split used by the daily bonus and achievement stores: a comma list.
    /// </summary>
    public static class StringExtensions
    {
        public static List<string> GetSplitList(this string s)
        {
            return StringHelper.GetSplitList(s, ",");
        }
    }
}
