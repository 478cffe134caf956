/*
 * Flattens a NameValueCollection into key/value pairs, returned either as a sequence or as an
 * ampersand-joined query string with URL-encoded values. Both Convert implementations share
 * ConverterImpl, which walks the keys in rounds so that every key's first value comes before any
 * key's second value.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection input)
    {
        Guard.ArgumentNotNull(input, nameof(input));

        return ConverterImpl(input);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection input)
    {
        Guard.ArgumentNotNull(input, nameof(input));

        var keyValuePairs = ConverterImpl(input).Select(FormatKeyValuePair);
        return string.Join("&", keyValuePairs);
    }

    /// <summary>
    /// Round index takes the value at that position from every key that has one. Another round
    /// follows whenever a key with more than one value was seen. Example: a=[1,2], b=[3] gives a=1,
    /// b=3 in round 0, a=2 in round 1, and nothing in round 2, which stops the loop; the string
    /// form is a=1&amp;b=3&amp;a=2.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> ConverterImpl(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        var index = 0;
        var hasMultiValues = true;

        var result = new List<KeyValuePair<string, string>>();
        while (hasMultiValues)
        {
            hasMultiValues = false;
            foreach (var key in collection.AllKeys)
            {
                var values = collection.GetValues(key);
                // Keys with no values, or with too few values for this round, are skipped.
                if (values == null || values.Length - 1 < index)
                {
                    continue;
                }

                if (!hasMultiValues)
                {
                    hasMultiValues = values.Length - 1 > 0;
                }

                var item = values[index];

                result.Add(CreateKeyValuePair(key, item));
            }

            index++;
        }

        return result;
    }

    private string FormatKeyValuePair(string key, string value)
    {
        // Only the value is URL-encoded and the key is inserted unchanged, e.g. key q with value
        // "a b" becomes q=a+b.
        return $"{key}={HttpUtility.UrlEncode(value)}";
    }

    private KeyValuePair<string, string> CreateKeyValuePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string FormatKeyValuePair(KeyValuePair<string, string> input)
    {
        return FormatKeyValuePair(input.Key, input.Value);
    }
}
