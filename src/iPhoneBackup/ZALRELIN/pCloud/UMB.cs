namespace A;

internal interface UMB
{
	int I { get; set; }
	string Z { get; set; }
}
