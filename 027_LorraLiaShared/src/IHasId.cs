namespace LorraLia.Shared;

/// <summary>
/// Read-only string id; ICanSetId adds the setter.
/// </summary>
public interface IHasId
{
    string Id { get; }
}
