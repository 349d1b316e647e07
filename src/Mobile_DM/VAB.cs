namespace A;

public interface VAB
{
 void I();
 void Z();
 void DL();
}
