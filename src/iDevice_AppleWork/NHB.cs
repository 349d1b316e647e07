namespace A;

public enum NHB
{
	I = 4097
}
