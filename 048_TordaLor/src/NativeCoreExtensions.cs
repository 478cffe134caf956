using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using TordaLor.Services;

namespace TordaLor;

/// <summary>
/// General helpers the files of this part call and the core does not declare.
/// </summary>
internal static class NativeCoreExtensions
{
    /// <summary>
    /// Everything left in the stream.
    /// </summary>
    public static byte[] ReadToEnd(this Stream stream)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }

    public static string RunCmd(this ProcessStartInfo startInfo)
    {
        return ProcessHelper.RunCmd(startInfo);
    }

    /// <summary>
    /// Emits default(T) first, so subscribers get a value before the source produces one.
    /// </summary>
    public static IObservable<T> StartWithDefault<T>(this IObservable<T> source)
    {
        return source.StartWith(default(T));
    }

    public static string ToHexadecimal(this IntPtr value)
    {
        return $"0x{value.ToInt64():X8}";
    }
}
