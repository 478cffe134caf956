// Stand-in for Standard.Licensing's licence attribute set (the package is not served here).
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Standard.Licensing;

public sealed class LicenseAttributes : IReadOnlyDictionary<string, string>
{
    private readonly Dictionary<string, string> values = new(StringComparer.Ordinal);

    public int Count => values.Count;

    public IEnumerable<string> Keys => values.Keys;

    public IEnumerable<string> Values => values.Values;

    public string this[string key] => values[key];

    /// <summary>
    /// Adding a key twice throws, as with a dictionary.
    /// </summary>
    public void Add(string key, string value) => values.Add(key, value);

    /// <summary>
    /// Null when the key is absent.
    /// </summary>
    public string Get(string key) => values.GetValueOrDefault(key);

    public IDictionary<string, string> GetAll() => new Dictionary<string, string>(values);

    public bool Contains(string key) => values.ContainsKey(key);

    public bool ContainsKey(string key) => values.ContainsKey(key);

    public bool TryGetValue(string key, [MaybeNullWhen(false)] out string value) => values.TryGetValue(key, out value);

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
