namespace TordaLor.Services;

public interface ISingleInstanceValidationHelper
{
    string MutexId { get; }

    /// <summary>
    /// False when another process of the program already holds the mutex.
    /// </summary>
    bool IsFirstInstance { get; }
}
