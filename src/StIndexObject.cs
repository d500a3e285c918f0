/// <summary>
/// Pairs a character with an integer index, both set by its constructor.
/// </summary>
public struct StIndexObject
{
	public char c;
	public int index;
	
	public StIndexObject(char _c, int _index)
	{
		c = _c;
		index = _index;
	}
}
