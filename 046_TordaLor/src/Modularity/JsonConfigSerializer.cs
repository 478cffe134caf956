using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TordaLor.Modularity;

/// <summary>
/// IConfigSerializer writing indented JSON with the type names of the objects, so Deserialize
/// without a type restores the original type. JsonConverters registered in the container take part.
/// </summary>
public sealed class JsonConfigSerializer : IConfigSerializer
{
    private readonly JsonSerializerSettings settings;

    public JsonConfigSerializer(IEnumerable<JsonConverter> converters)
    {
        settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
            Converters = (converters ?? Enumerable.Empty<JsonConverter>()).ToList()
        };
    }

    public string Serialize(object data)
    {
        return JsonConvert.SerializeObject(data, typeof(object), settings);
    }

    public T Deserialize<T>(string serializedData)
    {
        return JsonConvert.DeserializeObject<T>(serializedData, settings);
    }

    public object Deserialize(string serializedData)
    {
        return JsonConvert.DeserializeObject<object>(serializedData, settings);
    }

    /// <summary>
    /// Whether Serialize succeeds for the object.
    /// </summary>
    public bool CanSerialize(object data)
    {
        try
        {
            Serialize(data);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
