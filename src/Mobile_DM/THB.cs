namespace A;

internal enum THB
{
	I = 274,
	Z = 306,
	DL = 36867,
	LL = 2,
	WL = 4,
	QL = 1,
	BL = 3
}
