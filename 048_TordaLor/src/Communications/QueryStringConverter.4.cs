/*
 * Flattens a NameValueCollection into key/value pairs ordered first by value index and then by
 * key. It either returns those pairs or joins them into a form-encoded string such as a=1&b=3&a=2.
 * Both interface methods share ProcessConvertion, and the string form URL-encodes only the values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;
using Guard = TordaLor.Scaffolding.Guard;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection data)
    {
        Guard.ArgumentNotNull(data, nameof(data));
        return ProcessConvertion(data);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection data)
    {
        Guard.ArgumentNotNull(data, nameof(data));
        var converted = ProcessConvertion(data);
        // Keys are joined as they are, while each value goes through HttpUtility.UrlEncode, so a
        // space in a value becomes "+".
        return string.Join("&", converted.Select(ConvertToString));
    }

    /// <summary>
    /// Each pass takes the value at the current index from every key that has one. For a=[1,2] and
    /// b=[3], pass 0 adds a=1 and b=3, pass 1 adds a=2, and pass 2 finds nothing, so hasMoreValues
    /// stays false and the loop ends.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> ProcessConvertion(NameValueCollection data)
    {
        Guard.ArgumentNotNull(data, nameof(data));
        
        var position = 0;
        var hasMoreValues = true;
        var result = new List<KeyValuePair<string, string>>();
        while (hasMoreValues)
        {
            hasMoreValues = false;
            var keys = data.AllKeys;
            foreach (var key in keys)
            {
                var values = data.GetValues(key);
                if (values != null && values.Length - 1 >= position)
                {
                    if (!hasMoreValues)
                    {
                        // A key with two or more values that contributed in this pass forces
                        // another pass. The loop therefore stops after the first pass in which no
                        // such key has a value at that index.
                        hasMoreValues = values.Length - 1 > 0;
                    }
                    var value = values[position];
                    result.Add(ToPair(key, value));
                }
            }
            position++;
        }
        return result;
    }

    private string ConvertToString(KeyValuePair<string, string> obj)
    {
        return ConvertToString(obj.Key, obj.Value);
    }

    private string ConvertToString(string key, string value)
    {
        return key + "=" + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> ToPair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }
}
