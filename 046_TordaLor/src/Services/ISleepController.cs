/*
 * Exposes the current sleep provider and lets callers replace it.
 */
namespace TordaLor.Services;

public interface ISleepController
{
    ISleepProvider Provider { get; }

    void SetProvider(ISleepProvider provider);
}
