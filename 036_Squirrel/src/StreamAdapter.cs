using System.IO;

/// <summary>
/// The hidden-string tables (StringTable, ResourceTables) hand their resource stream through here. The
/// part holds no decoder and none is added: the stream is handed on unchanged, and the resource itself
/// is absent, so a table lookup fails as it did before.
/// </summary>
internal static class StreamAdapter
{
    public static Stream fkfteupety(Stream stream)
    {
        return stream;
    }
}
