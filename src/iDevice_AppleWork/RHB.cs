namespace A;

internal enum RHB
{
	I = 0,
	Z = 1
}
