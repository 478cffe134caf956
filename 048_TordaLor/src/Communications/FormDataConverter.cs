/*
 * Flattens a NameValueCollection into key/value pairs, either returned as a sequence or joined
 * into an application/x-www-form-urlencoded string. Both Convert implementations reject null and
 * share ToEnumerable, which turns a key with several values into repeated pairs.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using System.Web;

namespace TordaLor.Communications
{
    internal sealed class FormDataConverter : IConverter<NameValueCollection, string>, IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
    {
        IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(
            NameValueCollection toBeConverted)
        {
            Guard.ArgumentNotNull(toBeConverted, nameof(toBeConverted));

            return ToEnumerable(toBeConverted);
        }

        string IConverter<NameValueCollection, string>.Convert(
            NameValueCollection toBeConverted)
        {
            Guard.ArgumentNotNull(toBeConverted, nameof(toBeConverted));
            
            var rawItems = ToEnumerable(toBeConverted);
            
            // Each value is passed through HttpUtility.UrlEncode, so key q with value "a b"
            // becomes q=a+b. An empty collection joins to an empty string.
            var items = rawItems
                .Select(x => EncodePair(x.Key, x.Value));
            
            return string.Join("&", items);
        }

        private IEnumerable<KeyValuePair<string, string>> ToEnumerable(NameValueCollection toBeConverted)
        {
            Guard.ArgumentNotNull(toBeConverted, nameof(toBeConverted));

            var result = new List<KeyValuePair<string, string>>();
            var allowMultipleValues = false;
            // Pairs come out position by position: pass N takes the Nth value of every key that
            // has one. For a=[1,2] and b=[3] the result is a=1, b=3, a=2.
            for (var valueIndex = 0; ; valueIndex++)
            {
                // Reset on every pass. It turns true when a key used in this pass holds more than
                // one value, and the loop stops after the first pass where none does. In the
                // example above, that is the empty third pass.
                allowMultipleValues = false;
                for (var keyIndex = 0; keyIndex < toBeConverted.AllKeys.Length; keyIndex++)
                {
                    var key = toBeConverted.AllKeys[keyIndex];
                    var values = toBeConverted.GetValues(key);
                    // A key whose GetValues result is null is skipped and emits no pair.
                    if (values == null)
                    {
                        continue;
                    }
                    
                    if (values.Length - 1 < valueIndex)
                    {
                        continue;
                    }

                    if (!allowMultipleValues)
                    {
                        allowMultipleValues = values.Length - 1 > 0;
                    }

                    var value = values[valueIndex];
                    
                    result.Add(CreateKvp(key, value));
                }

                if (!allowMultipleValues)
                {
                    break;
                }
            }

            return result;
        }

        private string EncodePair(string key, string value)
        {
            return key + "=" + HttpUtility.UrlEncode(value);
        }

        private KeyValuePair<string, string> CreateKvp(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
