/*
 * Flattens a NameValueCollection into key/value pairs, or into a query string joined with "&".
 * SerializeItems builds both outputs and interleaves multi-valued keys by position rather than
 * grouping them. Both Convert methods check the argument for null and then delegate to it.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>>
{
    System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> IConverter<NameValueCollection, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, "");
        return SerializeItems(source);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, "");
        // Only values are passed through HttpUtility.UrlEncode; keys are concatenated as they are.
        // An empty collection yields an empty string.
        return string.Join("&", SerializeItems(source).Select(SerializeItem));
    }

    /// <summary>
    /// Emits each key's first value, then each key's second value, and so on. For a={1,2}, b={3}
    /// the result is a=1, b=3, a=2.
    /// </summary>
    private System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> SerializeItems(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, "source");
        var valueIndex = 0;
        bool valueHasMoreThanOneElement = true;
        var result = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        while (valueHasMoreThanOneElement)
        {
            // The flag is reset each round and set only when a key that still has a value at this
            // index holds more than one value. The round in which no key contributes ends the
            // loop.
            valueHasMoreThanOneElement = false;
            string[] keys = source.AllKeys;
            for (int i = 0; i < keys.Length; i++)
            {
                var currentKey = keys[i];
                var allValues = source.GetValues(currentKey);
                // Keys whose GetValues returns null are skipped in every round.
                if (allValues is not null && valueIndex <= allValues.Length - 1)
                {
                    if (!valueHasMoreThanOneElement)
                    {
                        valueHasMoreThanOneElement = allValues.Length - 1 > 0;
                    }
                    var currentValue = allValues[valueIndex];
                    result.Add(CreateCurrentPair(currentKey, currentValue));
                }
            }
            valueIndex++;
        }
        return result;
    }

    private string SerializeItem(System.Collections.Generic.KeyValuePair<string, string> source)
    {
        return SerializeItem(source.Key, source.Value);
    }

    private string SerializeItem(string key, string value)
    {
        return key + "=" + HttpUtility.UrlEncode(value);
    }

    private System.Collections.Generic.KeyValuePair<string, string> CreateCurrentPair(string key, string value)
    {
        return new System.Collections.Generic.KeyValuePair<string, string>(key, value);
    }
}
