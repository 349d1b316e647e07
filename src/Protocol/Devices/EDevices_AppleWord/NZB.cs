using System;
using System.Collections.Generic;

namespace A;

internal interface NZB : IDisposable
{
	bool I { get; }
	int Z();
	IList<NLV> DL();
	IList<XLV> LL();
	IList<XLV> LL(SZB I);
	IList<SLV> WL(VZB I, string Z);
	IList<string> QL();
}
