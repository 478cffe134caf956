/*
 * Flattens a NameValueCollection, which can hold several values per key, into ordered key/value
 * pairs. The pairs come back either raw or joined as an ampersand-separated string with
 * URL-encoded values. Both interface methods share ToKeyValuePairs, and only the string form
 * encodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection nameValuesPairs)
    {
        Guard.ArgumentNotNull(nameValuesPairs, "nameValuesPairs");

        return ToKeyValuePairs(nameValuesPairs);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, "parameters");

        // Only values are URL-encoded and keys are kept as they are, so q="a b" becomes "q=a+b".
        // An empty collection gives an empty string.
        var encodedParameters = ToKeyValuePairs(parameters).Select(EncodePair);
        return string.Join("&", encodedParameters);
    }

    private IEnumerable<KeyValuePair<string, string>> ToKeyValuePairs(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, "parameters");

        var valueIndex = 0;
        var hasMoreValues = true;
        var result = new List<KeyValuePair<string, string>>();
        // Each pass takes the value at valueIndex from every key that has one, which interleaves
        // multiple values. For a=[1,2], b=[3]: pass 0 adds a=1 and b=3, pass 1 adds a=2, and pass
        // 2 adds nothing and ends the loop.
        while (hasMoreValues)
        {
            hasMoreValues = false;
            var keys = parameters.AllKeys;
            for (var keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                var key = keys[keyIndex];
                var values = parameters.GetValues(key);
                // Keys whose GetValues returns null are skipped entirely.
                if (values != null && values.Length - 1 >= valueIndex)
                {
                    if (!hasMoreValues)
                    {
                        hasMoreValues = values.Length - 1 > 0;
                    }

                    var value = values[valueIndex];
                    result.Add(CreatePair(key, value));
                }
            }

            valueIndex++;
        }

        return result;
    }

    private string EncodeParameter(string key, string value)
    {
        return key + "=" + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> CreatePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string EncodePair(KeyValuePair<string, string> pair)
    {
        return EncodeParameter(pair.Key, pair.Value);
    }
}
