namespace A;

internal enum AHB
{
	I = 0,
	Z = 1,
	DL = 2,
	LL = 3,
	WL = 4,
	QL = 5,
	BL = 6,
	VL = 7,
	OL = 8
}
