/*
 * Flattens a NameValueCollection into key/value pairs, returned either as a list or as a query
 * string joined with "&". Both Convert methods go through EnumerateValues, so a key with several
 * values appears several times, ordered by value position across keys rather than grouped per key.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>,
    IConverter<NameValueCollection, string>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
                    
        // The list is built eagerly, so later changes to source do not affect the returned pairs.
        return EnumerateValues(source);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
                
        // Only values are URL-encoded and keys are written as they are; an empty collection gives
        // an empty string.
        var components = EnumerateValues(source).Select(ToQueryComponent);
        return string.Join("&", components);
    }
        
    private IEnumerable<KeyValuePair<string, string>> EnumerateValues(NameValueCollection source)
    {
        Guard.ArgumentNotNull(source, nameof(source));
        
        var index = 0;
        var hasMore = true;
        var result = new List<KeyValuePair<string, string>>();
        // Each pass takes the value at position index from every key that has one. For a=[1,2],
        // b=[3]: pass 0 yields a=1, b=3; pass 1 yields a=2; pass 2 finds nothing and stops.
        while (hasMore)
        {
            hasMore = false;
            var keys = source.AllKeys;
            for (var i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                var values = source.GetValues(key);
                if (values == null || values.Length - 1 < index)
                {
                    continue;
                }

                if (!hasMore)
                {
                    // Any key in range with two or more values keeps the loop going, so it ends
                    // after a pass where no such key remains.
                    hasMore = values.Length - 1 > 0;
                }

                var value = values[index];
                result.Add(ToKeyValuePair(key, value));
            }

            index++;
        }

        return result;
    }

    private string BuildComponent(string key, string value)
    {
        // HttpUtility.UrlEncode writes spaces as "+".
        return key + "=" + HttpUtility.UrlEncode(value);
    }
            
    private KeyValuePair<string, string> ToKeyValuePair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string ToQueryComponent(KeyValuePair<string, string> pair)
    {
        return BuildComponent(pair.Key, pair.Value);
    }
}
