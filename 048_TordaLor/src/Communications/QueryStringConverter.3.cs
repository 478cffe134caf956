/*
 * Flattens a NameValueCollection into key/value pairs and can join those pairs into one
 * query-style string. Both explicit converter methods check for null and then share the same
 * pair-building pass. The string form formats each pair and joins the results with a
 * resource-looked-up separator.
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
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.
        Convert(NameValueCollection nameValueCollection)
    {
        Guard.ArgumentNotNull(nameValueCollection, StringResources.Lookup(18818));
        return ToKeyValuePairs(nameValueCollection);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection nameValueCollection)
    {
        Guard.ArgumentNotNull(nameValueCollection, StringResources.Lookup(20706));

        // Pairs keep the interleaved order from ToKeyValuePairs, so each key's repeated values are
        // spread out in the output.
        var keyValues = ToKeyValuePairs(nameValueCollection).Select(FormatKeyValue);
        return string.Join(StringResources.Lookup(20667), keyValues);
    }

    private IEnumerable<KeyValuePair<string, string>> ToKeyValuePairs(NameValueCollection nameValueCollection)
    {
        Guard.ArgumentNotNull(nameValueCollection, StringResources.Lookup(24343));

        // Emits values pass by pass: pass N takes each key's Nth value in AllKeys order. For
        // a={1,2} and b={3}, the result is (a,1),(b,3),(a,2).
        var valueIndex = 0;
        var result = new List<KeyValuePair<string, string>>();
        var hasMoreValues = true;
        while (hasMoreValues)
        {
            hasMoreValues = false;
            var keys = nameValueCollection.AllKeys;
            for (var keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                var key = keys[keyIndex];
                var values = nameValueCollection.GetValues(key);
                // Keys with no values, or with fewer values than the current pass needs, are
                // skipped.
                if (values == null || values.Length - 1 < valueIndex)
                {
                    continue;
                }

                if (!hasMoreValues)
                {
                    // Any key with more than one value keeps the loop going. Once every key runs
                    // out, a pass adds nothing and the loop ends.
                    hasMoreValues = values.Length - 1 > 0;
                }

                var value = values[valueIndex];
                result.Add(CreatePair(key, value));
            }

            valueIndex++;
        }

        return result;
    }

    private string FormatPair(string key, string value)
    {
        // Only the value is URL-encoded; the key is used as given.
        return key + StringResources.Lookup(25800) + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> CreatePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string FormatKeyValue(KeyValuePair<string, string> pair)
    {
        return FormatPair(pair.Key, pair.Value);
    }
}
