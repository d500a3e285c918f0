/// <summary>
/// Edges of an area in local coordinates.
/// </summary>
public struct StEdgeF {
	public float left;
	public float right;
	public float bottom;
	public float top;
}
