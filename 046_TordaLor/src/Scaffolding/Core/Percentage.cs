using System.Globalization;
using System.Text.Json.Serialization;

namespace TordaLor.Scaffolding;

/// <summary>
/// A percentage value, e.g. 35 for 35%; read from JSON as a number, "35%" or { "Value": 35 }.
/// </summary>
[JsonConverter(typeof(PercentageJsonConverter))]
public readonly record struct Percentage(float Value)
{
    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture) + "%";
}
