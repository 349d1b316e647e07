using System;
using System.Runtime.InteropServices;

namespace A;

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void RAB([In] IntPtr pFunc);
