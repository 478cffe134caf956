using System;
using System.Reflection;
using Newtonsoft.Json;

namespace LorraLia.Web.Data;

/// <summary>
/// Reads a value from its string form through a static factory method of T named in the attribute
/// (e.g. TimeSpan.Parse) and writes it with ToString.
/// </summary>
public sealed class CustomJsonConverter<T> : JsonConverter
{
    private readonly MethodInfo factoryMethod;

    public CustomJsonConverter(string factoryMethodName)
    {
        factoryMethod = typeof(T).GetMethod(factoryMethodName, BindingFlags.Public | BindingFlags.Static, [typeof(string)])
                        ?? throw new ArgumentException($"{typeof(T)} has no public static {factoryMethodName}(string)", nameof(factoryMethodName));
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(T) || Nullable.GetUnderlyingType(objectType) == typeof(T);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return Nullable.GetUnderlyingType(objectType) != null ? null : default(T);
        }

        return factoryMethod.Invoke(null, [Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture)]);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(value?.ToString());
    }
}
