/*
 * Lists the sort orders for the aura tree, each by item type, date or name, ascending or
 * descending.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.UI.AuraTree.Services;

/// <summary>
/// StringEnumConverter makes JSON hold the member names, not their numbers.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AuraSortType
{
    [EnumMember]
    ByItemTypeAsc,
    [EnumMember]
    ByItemTypeDesc,

    [EnumMember]
    ByDateAsc,
    [EnumMember]
    ByDateDesc,

    [EnumMember]
    ByNameAsc,
    [EnumMember]
    ByNameDesc,
}
