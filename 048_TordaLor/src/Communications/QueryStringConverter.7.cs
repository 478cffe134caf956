/*
 * Flattens a NameValueCollection into key/value pairs, returned either as a list or joined into an
 * "a=1&b=2" string with URL-encoded values. Both conversions go through ConvertToPairs. It emits
 * values round by round, so repeated keys are interleaved rather than grouped.
 */
#region

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

#endregion

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection item)
    {
        Guard.ArgumentNotNull(item, nameof(item));

        return ConvertToPairs(item);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection item)
    {
        Guard.ArgumentNotNull(item, nameof(item));

        var array = ConvertToPairs(item).Select(GetString);
        return string.Join("&", array);
    }

    private IEnumerable<KeyValuePair<string, string>> ConvertToPairs(NameValueCollection item)
    {
        Guard.ArgumentNotNull(item, nameof(item));

        // Round n emits the n-th value of every key that has one. For a={1,2}, b={3}: round 0
        // gives a=1 and b=3 and sees that a has more values. Round 1 gives a=2. Round 2 adds
        // nothing and leaves the flag false, so the result is a=1, b=3, a=2. An empty collection
        // runs one round and returns an empty list.
        var valueIndex = 0;
        var multipleValuePerKey = true;
        var result = new List<KeyValuePair<string, string>>();
        while (multipleValuePerKey)
        {
            multipleValuePerKey = false;
            var allKeys = item.AllKeys;
            for (var keyIndex = 0; keyIndex < allKeys.Length; keyIndex++)
            {
                var key = allKeys[keyIndex];
                var allValues = item.GetValues(key);
                // Keys whose values are null or already used up are skipped in this round.
                if (allValues != null && allValues.Length - 1 >= valueIndex)
                {
                    if (multipleValuePerKey == false)
                    {
                        multipleValuePerKey = allValues.Length - 1 > 0;
                    }

                    var value = allValues[valueIndex];
                    result.Add(CreatePair(key, value));
                }
            }

            valueIndex++;
        }

        return result;
    }

    private string MakeKeyValue(string key, string value)
    {
        // Only the value is encoded, so "a b" becomes "a+b". The key is written as given.
        return $"{key}={HttpUtility.UrlEncode(value)}";
    }

    private KeyValuePair<string, string> CreatePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string GetString(KeyValuePair<string, string> pair)
    {
        return MakeKeyValue(pair.Key, pair.Value);
    }
}
