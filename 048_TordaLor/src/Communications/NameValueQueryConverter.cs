/*
 * Flattens a NameValueCollection into key/value pairs, with one pair for every value of a
 * multi-valued key, and can join them into a form-encoded string where each value is URL-encoded
 * and each name is written unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications;

internal sealed class NameValueQueryConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection from)
    {
        Guard.ArgumentNotNull(from, nameof(from));

        return ConvertImpl(from);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection from)
    {
        Guard.ArgumentNotNull(from, "from");

        // Example: a=["x y"], b=["1"] gives "a=x+y&b=1".
        return string.Join("&", ConvertImpl(from).Select(x => EscapeAscii(x.Key, x.Value)));
    }

    private IEnumerable<KeyValuePair<string, string>> ConvertImpl(NameValueCollection from)
    {
        Guard.ArgumentNotNull(from, nameof(from));

        var buffer = new List<KeyValuePair<string, string>>();
        var multiValue = true;
        // Pass i takes the i-th value of each key, so values come out grouped by index: a=[1,2],
        // b=[3] yields a=1, b=3, a=2; the loop stops after a pass in which no key that still had
        // an i-th value had more than one value, and an empty collection gives one pass and no
        // pairs.
        for (var i = 0; multiValue; i++)
        {
            multiValue = false;
            var keys = from.AllKeys;
            for (var k = 0; k < keys.Length; k++)
            {
                var key = keys[k];
                var values = from.GetValues(key);
                // Keys whose values are null or have fewer than i+1 entries add nothing on this
                // pass.
                if (values == null || values.Length - 1 < i)
                {
                    continue;
                }
                if (!multiValue)
                {
                    multiValue = values.Length - 1 > 0;
                }
                var value = values[i];

                buffer.Add(CreateValue(key, value));
            }
        }

        return buffer;
    }

    private string EscapeAscii(string name, string value)
    {
        return $"{name}=" + HttpUtility.UrlEncode(value);
    }

    private KeyValuePair<string, string> CreateValue(string key, string name)
    {
        return new KeyValuePair<string, string>(key, name);
    }
}
