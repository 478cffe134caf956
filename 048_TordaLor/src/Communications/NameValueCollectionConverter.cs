/*
 * Flattens a NameValueCollection into key/value pairs, either as a list or as a form-style string
 * joined with '&'. Both conversion paths share ToKeyValuePairs, and the string path formats each
 * pair as key=value with only the value URL-encoded.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class NameValueCollectionConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
        return ToKeyValuePairs(source);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
        var parameters = ToKeyValuePairs(source).Select(FormatPair);
        return string.Join("&", parameters);
    }

    /// <summary>
    /// Walks the collection in rounds by value index: round 0 takes the first value of every key,
    /// round 1 the second, and so on. Multi-valued keys therefore come out interleaved. For
    /// example, a=[1,2,3] and b=[x] give a=1, b=x, a=2, a=3. Keys with no values (GetValues returns
    /// null) add nothing.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> ToKeyValuePairs(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
        var hasMoreValues = true;
        var result = new List<KeyValuePair<string, string>>();
        var valueIndex = 0;
        string[] keys;
        // The loop ends after the first round in which no key still has a value at valueIndex. In
        // the example, round 3 skips both keys and stops.
        while (hasMoreValues)
        {
            hasMoreValues = false;
            keys = source.AllKeys;
            for (var keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                var key = keys[keyIndex];
                var values = source.GetValues(key);
                if (values == null || values.Length <= valueIndex)
                {
                    continue;
                }

                if (!hasMoreValues)
                {
                    hasMoreValues = values.Length - 1 > 0;
                }

                var value = values[valueIndex];
                result.Add(CreatePair(key, value));
            }

            valueIndex++;
        }

        return result;
    }

    /// <summary>
    /// The key is appended as is, and only the value goes through HttpUtility.UrlEncode.
    /// </summary>
    private string FormatParameter(string key, string value)
    {
        return key + "=" + HttpUtility.UrlEncode(value);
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
