using System;
using System.Runtime.InteropServices;

namespace A;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct IAB
{
 public IntPtr I;
 public int ho;
 public RAB hp;
}
