/*
 * What a pack embeds for scripts: script, binaries or both; ScriptOnly is 0 and the enum default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackScriptCompilationMode
{
    /// <summary>
    /// Description texts are separate from the stored names, so either can change without the
    /// other.
    /// </summary>
    [Description("Embed only script"), EnumMember(Value = nameof(ScriptOnly))]
    ScriptOnly,
    [Description("Embed both script and binaries"), EnumMember(Value = nameof(ScriptWithBinaries))]
    ScriptWithBinaries,
    [Description("Embed only binaries"), EnumMember(Value = nameof(BinariesOnly))]
    BinariesOnly
}
