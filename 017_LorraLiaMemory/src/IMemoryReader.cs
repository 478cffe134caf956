/*
 * Read API over a memory span in several forms: Try methods that report failure as false, Read
 * methods for unmanaged values and arrays, managed-struct reads, pointer-chain resolution, string
 * decoding over a fixed byte length, and pointer-array reads. Most operations come as pairs taking
 * an nint or a long address.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Memory;

public interface IMemoryReader : IMemoryAccessor, IMemorySpan
{
    #region unmanaged
        
    bool TryRead<T>(nint addr, Span<T> target) where T: unmanaged;
        
    bool TryRead<T>(nint addr, out T target) where T: unmanaged;

    bool TryRead<T>(long addr, Span<T> target) where T: unmanaged;
        
    bool TryRead<T>(long addr, out T target) where T: unmanaged;
        
    #endregion;
        
    #region managed
        
    bool TryReadManaged<T>(nint addr, Span<T> target) where T: struct;

    T ReadManaged<T>(nint addr) where T: struct;
        
    T ReadManaged<T>(long addr) where T: struct; 
    #endregion
        
    #region read
        
    byte[] Read(nint addr, int size);
    byte[] Read(long addr, int size);

    T Read<T>(nint addr) where T: unmanaged;

    T Read<T>(long addr) where T: unmanaged;
    
    /// <summary>
    /// Each offset is added to the current address and the result is dereferenced; the chain ends
    /// with a read of T.
    /// </summary>
    T ReadPointerChain<T>(nint addr, params int[] offsets) where T:unmanaged;
    T ReadPointerChain<T>(long addr, params int[] offsets) where T:unmanaged;

    T ReadPointerChain32<T>(nint addr, params int[] offsets) where T:unmanaged;
    T ReadPointerChain32<T>(long addr, params int[] offsets) where T:unmanaged;
    
    
    T[] Read<T>(nint addr, int size) where T: unmanaged;
    T[] Read<T>(long addr, int size) where T: unmanaged;

    string ReadStringA(long addr, int length = 256, bool replaceNull = true);

    string ReadString(long addr, int length = 256, bool replaceNull = true);

    /// <summary>
    /// lengthBytes counts bytes, not characters.
    /// </summary>
    string ReadStringU(long addr, int lengthBytes = 256, bool replaceNull = true);
    
    byte[] ReadBytes(long addr, int size);

    byte[] ReadBytes(long addr, long size);

    /// <summary>
    /// offset is the stride between pointer slots.
    /// </summary>
    IList<long> ReadPointersArray(long startAddress, long endAddress, int offset = 8);

    #endregion
}
