namespace TordaLor.Modularity;

/// <summary>
/// Configuration that can tell whether its values are usable.
/// </summary>
public interface IHasValidation
{
    bool IsValid { get; }
}
