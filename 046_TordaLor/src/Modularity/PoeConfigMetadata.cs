using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TordaLor.Modularity;

/// <summary>
/// Stored form of a configuration of a type that may not be loaded: the type's name and
/// assembly, the version, the raw value and, once the type is known, the deserialized Value.
/// A Value whose type is not loaded is read as its raw JSON in ConfigValue (Value stays null), which is written back
/// in the Value's place (PoeConfigMetadataConverter).
/// </summary>
[JsonConverter(typeof(PoeConfigMetadataConverter))]
public sealed record PoeConfigMetadata<T> where T : IPoeEyeConfig
{
    public PoeConfigMetadata()
    {
    }

    public PoeConfigMetadata(T value)
    {
        Value = value;
        if (value != null)
        {
            var type = value.GetType();
            TypeName = type.FullName;
            AssemblyName = type.Assembly.GetName().Name;
            Version = value is IHasVersion hasVersion ? hasVersion.Version : null;
        }
    }

    public string AssemblyName { get; init; }

    public string TypeName { get; init; }

    public int? Version { get; init; }

    public JToken ConfigValue { get; init; }

    public T Value { get; init; }
}

public static class PoeConfigMetadata
{
    /// <summary>
    /// Metadata whose type could not be resolved: there is stored data but no Value.
    /// </summary>
    public static bool IsUnknown<T>(PoeConfigMetadata<T> metadata) where T : IPoeEyeConfig
    {
        return metadata != null && metadata.Value == null;
    }

    /// <summary>
    /// Metadata that holds a resolved Value.
    /// </summary>
    public static bool IsUsed<T>(PoeConfigMetadata<T> metadata) where T : IPoeEyeConfig
    {
        return metadata != null && metadata.Value != null;
    }
}

/// <summary>
/// Reads and writes PoeConfigMetadata member by member, so that a Value that cannot be read (its $type names an
/// assembly that is not loaded) leaves the rest readable: it is kept in ConfigValue and written back as it was read.
/// </summary>
internal sealed class PoeConfigMetadataConverter : JsonConverter
{
    private const string ValueName = nameof(PoeConfigMetadata<IPoeEyeConfig>.Value);
    private const string ConfigValueName = nameof(PoeConfigMetadata<IPoeEyeConfig>.ConfigValue);

    public override bool CanConvert(Type objectType)
    {
        return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(PoeConfigMetadata<>);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var json = JObject.Load(reader);
        var result = Activator.CreateInstance(objectType);
        foreach (var property in objectType.GetProperties())
        {
            var token = json.GetValue(property.Name, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null)
            {
                continue;
            }

            try
            {
                property.SetValue(result, token.ToObject(property.PropertyType, serializer));
            }
            catch (JsonSerializationException) when (property.Name == ValueName)
            {
                objectType.GetProperty(ConfigValueName)!.SetValue(result, token);
            }
        }

        return result;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var type = value.GetType();
        var isUnknown = type.GetProperty(ValueName)!.GetValue(value) == null;
        writer.WriteStartObject();
        foreach (var property in type.GetProperties())
        {
            var item = isUnknown && property.Name is ValueName or ConfigValueName
                ? property.Name == ValueName ? type.GetProperty(ConfigValueName)!.GetValue(value) : null
                : property.GetValue(value);
            if (item == null && serializer.NullValueHandling == NullValueHandling.Ignore)
            {
                continue;
            }

            writer.WritePropertyName(property.Name);
            serializer.Serialize(writer, item, property.PropertyType);
        }

        writer.WriteEndObject();
    }
}

/// <summary>
/// Marks a type as stored through PoeConfigMetadata.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class PoeConfigMetadataAttribute : Attribute
{
}
