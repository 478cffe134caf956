using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding;

/// <summary>
/// Formats chosen properties of an object as "Name=value" pairs joined by a separator:
/// <c>this.Zip(sep: " ").WithProperty(x => Key).WithProperty(x => Delay)</c> prints "Key=A Delay=00:00:01".
/// </summary>
public sealed class PropertiesZip<T>
{
    private readonly T owner;
    private readonly string separator;
    private readonly List<(string Name, Func<T, object> Value)> properties = new();

    public PropertiesZip(T owner, string separator)
    {
        this.owner = owner;
        this.separator = separator;
    }

    public PropertiesZip<T> WithProperty<TValue>(Expression<Func<T, TValue>> property)
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        var name = body is MemberExpression member ? member.Member.Name : body.ToString();
        var getter = property.Compile();
        properties.Add((name, x => getter(x)));
        return this;
    }

    public override string ToString()
    {
        var parts = new string[properties.Count];
        for (var i = 0; i < parts.Length; i++)
        {
            parts[i] = $"{properties[i].Name}={properties[i].Value(owner)}";
        }

        return string.Join(separator, parts);
    }
}

public static class PropertiesZipExtensions
{
    public static PropertiesZip<T> Zip<T>(this T owner, string sep = ", ")
    {
        return new PropertiesZip<T>(owner, sep);
    }
}
