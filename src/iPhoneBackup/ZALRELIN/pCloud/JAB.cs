using System;
using System.Runtime.InteropServices;

namespace A;

public static class JAB
{
	private const string ja = "DFCOMSupport";
	[DllImport("DFCOMSupport", EntryPoint = "WSCreateInstance", ExactSpelling = true)]
	public static extern int I([MarshalAs(UnmanagedType.LPStruct)] Guid I, [MarshalAs(UnmanagedType.IUnknown)] object Z, int DL, [MarshalAs(UnmanagedType.LPStruct)] Guid LL, [MarshalAs(UnmanagedType.IUnknown)] out object WL);
	[DllImport("DFCOMSupport", EntryPoint = "WSCreateInstance", ExactSpelling = true)]
	public static extern int I([MarshalAs(UnmanagedType.LPStruct)] Guid I, [MarshalAs(UnmanagedType.IUnknown)] object Z, int DL, [MarshalAs(UnmanagedType.LPStruct)] Guid LL, out IntPtr WL);
	[DllImport("DFCOMSupport", EntryPoint = "SetCOMProfile", ExactSpelling = true)]
	public static extern int I([MarshalAs(UnmanagedType.LPStr)] string I);
	[DllImport("WS_Log", EntryPoint = "SetAppPath", ExactSpelling = true)]
	public static extern void sc(string I);
}
