/*
 * Turns a NameValueCollection into form-style key/value data, either as a flat sequence of pairs
 * or as one string joined with '&'. Both interface methods check the argument and then share the
 * private Convert, which orders repeated keys by value position. The string form then formats each
 * pair through FormatPair and Join.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TordaLor.Scaffolding;
using TordaLor.Prism;
using Web = System.Web.HttpUtility;

namespace TordaLor.Communications;

internal sealed class QueryStringConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
{
    IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, nameof(parameters));
        return Convert(parameters);
    }

    string IConverter<NameValueCollection, string>.Convert(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, nameof(parameters));
        var valuePairs = Convert(parameters).Select(FormatPair);
        return string.Join("&", valuePairs);
    }

    /// <summary>
    /// Collects pairs in rounds: round N takes the N-th value of every key that has one, so
    /// a=[1,2], b=[3] yields a=1, b=3, then a=2. A further round runs whenever a key that
    /// contributed in the current round holds more than one value. Keys whose GetValues is null are
    /// skipped, and an empty collection gives an empty list.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> Convert(NameValueCollection parameters)
    {
        Guard.ArgumentNotNull(parameters, nameof(parameters));

        var result = new List<KeyValuePair<string, string>>();
        var index = 0;
        var hasDuplicates = true;
        while (hasDuplicates)
        {
            hasDuplicates = false;
            string key;
            var totalKeys = 0;
            var keys = parameters.AllKeys;
            for (; totalKeys < keys.Length; totalKeys++)
            {
                key = keys[totalKeys];
                var values = parameters.GetValues(key);

                if (values == null)
                {
                    continue;
                }

                if (values.Length - 1 >= index)
                {
                    if (!hasDuplicates)
                    {
                        hasDuplicates = values.Length - 1 > 0;
                    }

                    var value = values[index];
                    result.Add(ToPair(key, value));
                }
            }

            index++;
        }

        return result;
    }

    private string Join(string name, string value)
    {
        // Only the value is URL-encoded and the name goes out as is, so name a with value "x y"
        // becomes a=x+y.
        return name + "=" + Web.UrlEncode(value);
    }

    private KeyValuePair<string, string> ToPair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }

    private string FormatPair(KeyValuePair<string, string> pair)
    {
        return Join(pair.Key, pair.Value);
    }
}
