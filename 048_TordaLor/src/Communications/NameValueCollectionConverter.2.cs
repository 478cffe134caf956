/*
 * Flattens a NameValueCollection into key/value pairs, either as a sequence or as an
 * ampersand-joined query string. Both explicit interface methods check for null and share
 * ConvertInternal, which collects values round by round; the string form then passes each pair
 * through FormatParameter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using JetBrains.Annotations;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class NameValueCollectionConverter : IConverter<NameValueCollection, string>,
    IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        return ConvertInternal(collection);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        // For a=[1,2] and b=[x], this yields a=1, b=x, a=2 before joining; an empty collection
        // gives an empty string.
        var items = ConvertInternal(collection).Select(FormatParameter);

        return string.Join("&", items);
    }

    [NotNull]
    private IEnumerable<KeyValuePair<string, string>> ConvertInternal([NotNull] NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        var result = new List<KeyValuePair<string, string>>();

        // Each pass takes the value at valueIndex from every key that has one, in AllKeys order;
        // the loop ends after a pass in which no such key holds more than one value.
        for (var valueIndex = 0; ; valueIndex++)
        {
            var isValueIndexCorrect = false;
            var allKeys = collection.AllKeys;

            for (var keyIndex = 0; keyIndex < allKeys.Length; keyIndex++)
            {
                var key = allKeys[keyIndex];
                var values = collection.GetValues(key);

                // Keys whose GetValues returns null contribute nothing.
                if (values is null)
                {
                    continue;
                }

                if (values.Length - 1 < valueIndex)
                {
                    continue;
                }

                if (!isValueIndexCorrect)
                {
                    isValueIndexCorrect = values.Length - 1 > 0;
                }

                var value = values[valueIndex];
                result.Add(CreatePair(key, value));
            }

            if (!isValueIndexCorrect)
            {
                break;
            }
        }

        return result;
    }

    [NotNull]
    private string FormatParameter([NotNull] string key, [NotNull] string value)
    {
        // Only the value is URL-encoded; the key is written unchanged.
        return $"{key}={HttpUtility.UrlEncode(value)}";
    }

    private KeyValuePair<string, string> CreatePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string FormatParameter(KeyValuePair<string, string> item)
    {
        return FormatParameter(item.Key, item.Value);
    }
}
