using System;
using System.Linq;
using LorraLia.Repl;
using TordaLor;

namespace LorraLia.Scripting.Projects
{
    /// <summary>
    /// A file of a project to show as code, with the language to highlight it in.
    /// </summary>
    public sealed record EyeProjectCodeFile(string FileName, string Language);

    public sealed partial record EyeProjectProperties
    {
        /// <summary>
        /// The file named <paramref name="preferredFileName"/> (by name or path, any case) when the project holds
        /// it, else its first C# file, else its first other code file; null when it holds no code file.
        /// </summary>
        public static EyeProjectCodeFile DetectCodeFile(EyeProjectProperties properties, string preferredFileName)
        {
            var files = properties?.Files ?? ArrayEx<EyeProjectFile>.EmptyArray;
            var file = string.IsNullOrEmpty(preferredFileName)
                ? null
                : files.FirstOrDefault(x => string.Equals(x.Name, preferredFileName, StringComparison.OrdinalIgnoreCase) ||
                                            string.Equals(x.Path, preferredFileName, StringComparison.OrdinalIgnoreCase));
            file ??= files.FirstOrDefault(x => GetLanguage(x) == "csharp") ?? files.FirstOrDefault(x => GetLanguage(x) != null);
            return file == null
                ? null
                : new EyeProjectCodeFile(file.Name ?? System.IO.Path.GetFileName(file.Path), GetLanguage(file) ?? "plaintext");
        }

        private static string GetLanguage(EyeProjectFile file)
        {
            return (file.Path ?? file.Name ?? string.Empty).GetFileType() switch
            {
                CodeFileType.CSharp or CodeFileType.CSharpScript => "csharp",
                CodeFileType.Razor or CodeFileType.BlazorComponent => "razor",
                CodeFileType.VisualBasic => "vb",
                CodeFileType.Css => "css",
                CodeFileType.Html => "html",
                CodeFileType.JavaScript => "javascript",
                CodeFileType.Markdown => "markdown",
                CodeFileType.Json => "json",
                CodeFileType.Yaml => "yaml",
                CodeFileType.Ini => "ini",
                CodeFileType.CSharpProject or CodeFileType.Config => "xml",
                _ => null
            };
        }
    }
}
