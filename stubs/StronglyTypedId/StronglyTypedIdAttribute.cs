// Stand-in for the StronglyTypedId package's attribute (the package is not served here): it marks a
// partial struct as a strongly typed id and records the options its generated half follows.
namespace StronglyTypedIds;

public enum StronglyTypedIdBackingType
{
    Default = 0,
    Guid = 1,
    Int = 2,
    String = 3,
    Long = 4
}

[Flags]
public enum StronglyTypedIdConverter
{
    Default = 0,
    None = 1,
    TypeConverter = 2,
    NewtonsoftJson = 4,
    SystemTextJson = 8
}

public enum Template
{
    Guid,
    Int,
    String,
    Long
}

[AttributeUsage(AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
public sealed class StronglyTypedIdAttribute : Attribute
{
    public StronglyTypedIdAttribute(
        StronglyTypedIdBackingType backingType = StronglyTypedIdBackingType.Default,
        StronglyTypedIdConverter converters = StronglyTypedIdConverter.Default)
    {
        BackingType = backingType;
        Converters = converters;
    }

    public StronglyTypedIdAttribute(Template template)
    {
        Template = template;
    }

    public StronglyTypedIdBackingType BackingType { get; }

    public StronglyTypedIdConverter Converters { get; }

    public Template? Template { get; }
}
