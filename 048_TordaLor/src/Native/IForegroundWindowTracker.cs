/*
 * A read-only contract for reading which window currently holds the foreground.
 */
namespace TordaLor.Native;

public interface IForegroundWindowTracker
{
    IWindowHandle ForegroundWindow { get; }
}
