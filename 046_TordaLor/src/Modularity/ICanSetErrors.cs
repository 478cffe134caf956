using DynamicData;

namespace TordaLor.Modularity;

/// <summary>
/// The side of an error provider that a component reports its errors to.
/// </summary>
public interface ICanSetErrors
{
    /// <summary>
    /// The errors reported since the last clear, oldest first.
    /// </summary>
    IObservableList<ErrorInfo> Errors { get; }

    void SetError(ErrorInfo error);

    void ClearErrors();
}
