using System;
using System.Runtime.InteropServices;

namespace TordaLor.Squirrel.Native
{
    /// <summary>
    /// Win32 version-resource calls (version.dll) that the version readers use.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("version.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetFileVersionInfoSize(string lptstrFilename, IntPtr lpdwHandle);

        [DllImport("version.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetFileVersionInfo(string lptstrFilename, int dwHandle, int dwLen, byte[] lpData);

        [DllImport("version.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool VerQueryValue(byte[] pBlock, string lpSubBlock, out IntPtr lplpBuffer, out int puLen);
    }
}
