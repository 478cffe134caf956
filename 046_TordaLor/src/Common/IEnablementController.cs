using System;

namespace TordaLor.Common;

/// <summary>
/// Something that can be switched off: it stays disabled until every handle Disable returned is disposed.
/// </summary>
public interface IEnablementController
{
    IDisposable Disable(string reason = null);
}
