using System;

namespace TordaLor.Native;

/// <summary>
/// A Windows keyboard layout, by its HKL handle.
/// </summary>
public sealed record KeyboardLayout(IntPtr Handle);
