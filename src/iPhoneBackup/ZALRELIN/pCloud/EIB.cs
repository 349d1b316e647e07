namespace A;

public enum EIB
{
	I = 0,
	Z = 1,
	DL = 2
}
