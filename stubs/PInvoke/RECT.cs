// Stand-in for PInvoke.Windows.Core (not served): the Win32 RECT structure.
using System.Runtime.InteropServices;

namespace PInvoke;

[StructLayout(LayoutKind.Sequential)]
public struct RECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}
