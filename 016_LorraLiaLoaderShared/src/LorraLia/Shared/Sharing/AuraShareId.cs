using StronglyTypedIds;

namespace LorraLia.Shared.Sharing;

[StronglyTypedId(
    backingType: StronglyTypedIdBackingType.String,
    converters: StronglyTypedIdConverter.TypeConverter | StronglyTypedIdConverter.SystemTextJson)]
public partial struct AuraShareId : IEquatable<AuraShareId>
{
}
