/*
 * Flattens a NameValueCollection into an ordered list of key/value pairs, or joins those pairs
 * into a form body such as "a=1&b=x" with URL-encoded values. Both interface implementations call
 * the private Convert, and the string version maps each pair through ExtractValue and
 * CreateDataForPair. An empty collection yields an empty list or an empty string.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection fieldProperties)
    {
        Guard.ArgumentNotNull(fieldProperties, nameof(fieldProperties));

        return Convert(fieldProperties);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection fieldProperties)
    {
        Guard.ArgumentNotNull(fieldProperties, nameof(fieldProperties));

        var customData = Convert(fieldProperties).Select(ExtractValue);
        var payload = string.Join("&", customData);

        return payload;
    }

    /// <summary>
    /// Works in rounds by value index, taking the value at keyIndex from every key that has one;
    /// for a=[1,2] and b=[x], round 0 gives a=1 and b=x, round 1 gives a=2, round 2 finds nothing,
    /// and the result is "a=1&amp;b=x&amp;a=2".
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> Convert(NameValueCollection fieldProperties)
    {
        Guard.ArgumentNotNull(fieldProperties, nameof(fieldProperties));

        var keyIndex = 0;
        var hasMultipleValues = true;
        var result = new List<KeyValuePair<string, string>>();
        while (hasMultipleValues)
        {
            // The loop continues only if some key with more than one value contributed in this
            // round, so with single-valued keys it runs exactly once.
            hasMultipleValues = false;
            var allKeys = fieldProperties.AllKeys;
            for (var index = 0; index < allKeys.Length; index++)
            {
                var keyName = allKeys[index];
                var fieldValues = fieldProperties.GetValues(keyName);
                if (fieldValues == null)
                {
                    continue;
                }

                // This key has no value at this index.
                if (fieldValues.Length - 1 < keyIndex)
                {
                    continue;
                }

                hasMultipleValues = hasMultipleValues || fieldValues.Length - 1 > 0;

                var value = fieldValues[keyIndex];
                result.Add(CreateKVP(keyName, value));
            }

            keyIndex++;
        }

        return result;
    }

    private string CreateDataForPair(string key, string value)
    {
        // The key is written as it is and only the value is encoded, so "a b" becomes "a+b"; a
        // null value encodes to null and gives "key=".
        return $"{key}={HttpUtility.UrlEncode(value)}";
    }

    private KeyValuePair<string, string> CreateKVP(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string ExtractValue(KeyValuePair<string, string> pair)
    {
        return CreateDataForPair(pair.Key, pair.Value);
    }
}
