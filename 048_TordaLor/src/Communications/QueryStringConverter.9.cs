/*
 * Turns a NameValueCollection into either a flat list of key/value pairs or one string of
 * formatted pairs joined by a looked-up separator. Both conversions share GetPairs, which orders
 * pairs by value position across the keys. The string form URL-encodes values and leaves keys as
 * they are.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, 
    IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(
        NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, ResourceStrings.Lookup(14675));
        return GetPairs(parameters);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, ResourceStrings.Lookup(14657));
        var formatted = GetPairs(parameters).Select(FormatPair);
        return string.Join(ResourceStrings.Lookup(14653), formatted);
    }

    /// <summary>
    /// Collects the first value of every key, then the second value of every key, and so on. For
    /// example, a=[1,2] and b=[3] give a=1, b=3, a=2, and a final pass finds nothing and stops.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> GetPairs(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, ResourceStrings.Lookup(14623));
        var valueIndex = 0;
        var hasMore = true;
        var result = new List<KeyValuePair<string, string>>();
        while (hasMore)
        {
            hasMore = false;
            var keys = parameters.AllKeys;
            for (var keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                var key = keys[keyIndex];
                var values = parameters.GetValues(key);
                // Keys with no values, or with fewer values than the current index, are skipped on
                // this pass.
                if (values != null && values.Length - 1 >= valueIndex)
                {
                    if (!hasMore)
                    {
                        // Another pass is requested as soon as any matching key has more than one
                        // value. The loop ends on the first pass where no key matches.
                        hasMore = values.Length - 1 > 0;
                    }

                    var value = values[valueIndex];
                    result.Add(CreatePair(key, value));
                }
            }

            valueIndex++;
        }

        return result;
    }

    private string FormatParameter(string key, string value)
    {
        // Only the value is encoded by HttpUtility.UrlEncode, which turns a space into "+"; the
        // key is inserted unchanged.
        return key + ResourceStrings.Lookup(14782) + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> CreatePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string FormatPair(KeyValuePair<string, string> pair)
    {
        return FormatParameter(pair.Key, pair.Value);
    }
}
