using System;
using System.Collections.Generic;

namespace A;

internal interface IHB : IDisposable
{
	bool I { get; }
	int Z();
	IList<VHB.BHB> DL();
	IList<UTB.CTB> LL();
	IList<SHB.PHB> WL(VHB I);
	IList<WHB.LHB> WL(UTB I);
	SHB.PHB QL(Guid I);
}
