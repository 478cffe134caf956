/*
 * Turns a NameValueCollection into form-style data, either as a list of key/value pairs or as one
 * "key=value&key=value" string. Both conversions share ToPairs, which flattens keys with several
 * values by taking values in rounds, so pairs come out interleaved by value position rather than
 * grouped by key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));
        return ToPairs(collection);
    }       
        
    string IConverter<NameValueCollection, string>.Convert(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        // Only values are URL-encoded; keys are joined exactly as they are. An empty collection
        // yields an empty string.
        var parts = ToPairs(collection)
            .Select(ToQueryPart);

        return string.Join("&", parts);
    }

    private IEnumerable<KeyValuePair<string, string>> ToPairs(NameValueCollection collection)
    {
        Guard.ArgumentNotNull(collection, nameof(collection));

        var valueIndex = 0;
        var hasMoreValues = true;
        var result = new List<KeyValuePair<string, string>>();
        // Each pass takes the value at valueIndex from every key that has one; e.g. a=[1,2], b=[3]
        // gives a=1, b=3, then a=2.
        while (hasMoreValues)
        {
            hasMoreValues = false;
            var keys = collection.AllKeys;
            for (var keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                var key = keys[keyIndex];
                var values = collection.GetValues(key);
                if (values != null && values.Length - 1 >= valueIndex)
                {
                    if (!hasMoreValues)
                    {
                        // Looping continues while some key used in this pass has more than one
                        // value in total; the pass after the last such value adds nothing and ends
                        // the loop.
                        hasMoreValues = values.Length - 1 > 0;
                    }

                    var value = values[valueIndex];
                    result.Add(ToPair(key, value));
                }
            }

            valueIndex++;
        }
            
        return result;
    }

    private string ToQueryPart(string key, string value)
    {
        return key + "=" + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> ToPair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }
        
    private string ToQueryPart(KeyValuePair<string, string> pair)
    {
        return ToQueryPart(pair.Key, pair.Value);
    }
}
