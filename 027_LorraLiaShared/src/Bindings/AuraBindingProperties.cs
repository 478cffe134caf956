/*
 * Gives the V2 binding properties record a name without a version suffix, adding no members of its
 * own.
 */
using System.Text.Json.Serialization;
using DynamicData;
using TordaLor.IO;
using TordaLor.Json;

namespace LorraLia.Shared.Bindings;

public record AuraBindingProperties : AuraBindingPropertiesV2
{
}
