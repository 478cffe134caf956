using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Shared.Scaffolding;

public static class DocumentExtensions
{
    /// <summary>
    /// The project adds documents under their file path as the name, so the extension is read from the name.
    /// </summary>
    public static CodeFileType GetFileType(this Document document)
    {
        var extension = Path.GetExtension(document.FilePath ?? document.Name);
        return extension?.ToLowerInvariant() switch
        {
            ".razor" => CodeFileType.Razor,
            ".cs" => CodeFileType.CSharp,
            _ => CodeFileType.Unknown
        };
    }
}
