namespace A;

public enum PAB
{
	I = 0,
	Z = 1,
	DL = 2,
	LL = 3,
	WL = 4,
	QL = 5,
	BL = 6,
	VL = 7,
	OL = 8,
	PL = 9,
	SL = 10,
	XL = 11,
	NL = 12,
	IL = 13,
	JL = 14
}
