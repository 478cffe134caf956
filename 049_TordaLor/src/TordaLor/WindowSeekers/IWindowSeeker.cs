using System.Collections.Generic;
using TordaLor.Native;

namespace TordaLor.WindowSeekers;

/// <summary>
/// The top-level windows of the desktop, as of the last Refresh.
/// </summary>
public interface IWindowSeeker
{
    IReadOnlyCollection<IWindowHandle> Windows { get; }

    void Refresh();
}
