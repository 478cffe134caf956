/*
 * Shared settings for accessors: the log, the layout mapper and the byte pool used for temporary
 * buffers.
 */
using System;
using System.Buffers;
using TordaLor.Logging;

namespace LorraLia.Memory;

public interface IMemoryContext
{
    IFluentLog Log { get; }
    IMemoryMapper MemoryMapper { get; }
        
    ArrayPool<byte> MemoryPool { get; }
}
