/// <summary>
/// A name and a count, such as a model's path and the number of files it is split into.
/// </summary>
public class StringIntPair
{
	public string s0;
	public int i1;

	public StringIntPair(string s, int i)
	{
		s0 = s;
		i1 = i;
	}
}
