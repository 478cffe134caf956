using System.Text.RegularExpressions;

namespace LorraLia.Shared.Services;

public readonly partial struct WindowMatchParams
{
    /// <summary>
    /// A "%key:value%" token, e.g. "%handle:0x1F%"; group 1 is the key, group 2 the value.
    /// </summary>
    private static readonly Regex PropertyPattern = new(@"%([^%:\s]+):([^%]*)%", RegexOptions.Compiled);

    /// <summary>
    /// A window index written as "[n]", e.g. "Notepad [2]"; it is stripped from the title and
    /// group 1 is the number.
    /// </summary>
    private static readonly Regex IndexExtractor = new(@"\[(\d+)\]", RegexOptions.Compiled);
}
