/*
 * Disposable handle to a block of memory at a fixed address.
 */
using System;

namespace LorraLia.Memory;

public interface IMemoryRegion : IDisposable
{
    nint Address { get; }
}
