/// <summary>
/// Cell bounds of an area on the board: the rows at its left and right, the columns at its
/// bottom and top.
/// </summary>
public struct StEdge {
	public int leftRow;
	public int rightRow;
	public int botCol;
	public int topCol;
}
