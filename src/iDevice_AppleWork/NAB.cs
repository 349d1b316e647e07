using System.Runtime.InteropServices;

namespace A;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct NAB
{
 public string I;
}
