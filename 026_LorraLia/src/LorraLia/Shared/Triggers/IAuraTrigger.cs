namespace LorraLia.Shared.Triggers;

/// <summary>
/// A condition of an aura; IsActive is null while the state is not known yet.
/// </summary>
public interface IAuraTrigger : IAuraEntity
{
    bool? IsActive { get; }
}
