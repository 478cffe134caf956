using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TordaLor.Scaffolding;

/// <summary>
/// Builds the ToString text of an object: a name (the type name unless given) followed by the
/// appended parts, then the parameters in braces, e.g. "Hook disposed { Id: 5, Name: x }".
/// Supports collection initializers: new ToStringBuilder("X") { { "Id", id } }.
/// </summary>
public sealed class ToStringBuilder : IEnumerable<KeyValuePair<string, object>>
{
    private readonly List<string> parts = new();
    private readonly List<KeyValuePair<string, object>> parameters = new();

    public ToStringBuilder(object owner)
    {
        switch (owner)
        {
            case null:
                break;
            case string name:
                parts.Add(name);
                break;
            default:
                parts.Add(owner.GetType().Name);
                break;
        }
    }

    public ToStringBuilder Append(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            parts.Add(text);
        }

        return this;
    }

    public ToStringBuilder AppendParameter<T>(string name, T value)
    {
        parameters.Add(new KeyValuePair<string, object>(name, value));
        return this;
    }

    public ToStringBuilder AppendProperty<T>(string name, T value) => AppendParameter(name, value);

    public void Add(string name, object value) => AppendParameter(name, value);

    /// <summary>
    /// Adds the parameter unless one with that name is already present; returns whether it was added.
    /// </summary>
    public bool TryAdd(string name, object value)
    {
        if (parameters.Any(x => x.Key == name))
        {
            return false;
        }

        parameters.Add(new KeyValuePair<string, object>(name, value));
        return true;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => parameters.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString()
    {
        var head = string.Join(" ", parts);
        if (parameters.Count == 0)
        {
            return head;
        }

        var body = string.Join(", ", parameters.Select(x => $"{x.Key}: {x.Value}"));
        return string.IsNullOrEmpty(head) ? $"{{ {body} }}" : $"{head} {{ {body} }}";
    }
}
