/*
 * Filters an aura's property metadata with the IsUnknown or IsUsed predicates of
 * PoeConfigMetadata. EyeItemProperties reads Metadata.AllProperties, while AuraModelProperties
 * reads MetadataProperties. The results are lazy LINQ sequences, so they are evaluated again on
 * each enumeration.
 */
using LorraLia.FileNexus.Services;
using LorraLia.Shared;
using LorraLia.UI.Core.Models;
using TordaLor.Modularity;
using ReactiveUI;

namespace LorraLia.UI.Scaffolding;

public static class AuraModelPropertiesExtensions
{
    public static IEnumerable<PoeConfigMetadata<IAuraProperties>> EnumerateUnknownProperties(this EyeItemProperties config)
    {
        return config.Metadata.AllProperties.Where(PoeConfigMetadata.IsUnknown);
    }
    
    public static IEnumerable<PoeConfigMetadata<IAuraProperties>> EnumerateUsedProperties(this EyeItemProperties config)
    {
        return config.Metadata.AllProperties.Where(PoeConfigMetadata.IsUsed);
    }
    
    public static IEnumerable<PoeConfigMetadata<IAuraProperties>> EnumerateUsedProperties(this AuraModelProperties config)
    {
        return config.MetadataProperties.Where(PoeConfigMetadata.IsUsed);
    }
}
