namespace A;

internal enum MHB
{
	I = 0,
	Z = 1,
	DL = 2,
	LL = 3,
	WL = 4,
	QL = 5
}
