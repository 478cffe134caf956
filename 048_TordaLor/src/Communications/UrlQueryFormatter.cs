/*
 * Flattens a NameValueCollection into ordered key/value pairs, which are either returned directly
 * or joined with '&' into a key=value query string. Both converter entry points check for null and
 * share ToKeyValuePairs, which interleaves keys that have several values by value position. Only
 * values are URL-encoded, and keys are written exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using TordaLor.Prism;

namespace TordaLor.Communications
{
    internal sealed class UrlQueryFormatter : IConverter<NameValueCollection, string>,
        IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>
    {
        IEnumerable<KeyValuePair<string, string>> IConverter<NameValueCollection, IEnumerable<KeyValuePair<string, string>>>.Convert(NameValueCollection data)
        {
            Guard.ArgumentNotNull(data, nameof(data));
            
            return ToKeyValuePairs(data);
        }

        string IConverter<NameValueCollection, string>.Convert(NameValueCollection data)
        {
            Guard.ArgumentNotNull(data, nameof(data));
            
            var formatKeyValues = ToKeyValuePairs(data).Select(FormatKeyValue);
            return string.Join("&", formatKeyValues);
        }

        /// <summary>
        /// Each pass takes the value at valueIndex from every key, so a=[1,2], b=[3] yields a=1,
        /// b=3, a=2. Keys with no values, or with too few values for the current index, are skipped
        /// in that pass.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> ToKeyValuePairs(NameValueCollection data)
        {
            Guard.ArgumentNotNull(data, nameof(data));
            
            var valueIndex = 0;
            var result = new List<KeyValuePair<string, string>>();
            var hasValue = true;
            while (hasValue) {
                hasValue = false;

                foreach (var key in data.AllKeys) {
                    var keyValues = data.GetValues(key);
                    if (keyValues == null || keyValues.Length - 1 < valueIndex) {
                        continue;
                    }
                    
                    if (!hasValue) {
                        // Any key that has more than one value asks for another pass. When the
                        // index is past the values of every key, that pass adds nothing and the
                        // loop stops.
                        hasValue = keyValues.Length - 1 > 0;
                    }

                    var value = keyValues[valueIndex];
                    result.Add(ToKeyValuePair(key, value));
                }

                valueIndex++;
            }
            return result;
        }
        
        private string FormatKeyValue(string key, string value)
        {
            // HttpUtility.UrlEncode turns spaces into '+' and percent-encodes reserved characters,
            // so a value such as "a b&c" becomes "a+b%26c".
            return key + "=" + HttpUtility.UrlEncode(value);
        }

        private KeyValuePair<string, string> ToKeyValuePair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
        
        private string FormatKeyValue(KeyValuePair<string, string> kvp)
        {
            return FormatKeyValue(kvp.Key, kvp.Value);
        }
    }
}
