// NGUI stand-in (UIScrollView): a scrolled area; its bounds enclose its widgets, MoveRelative shifts it.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	// The rectangle around the active widgets below, in this object's local space.
	public Bounds bounds
	{
		get
		{
			Vector2 min, max;
			UIWidget.RelativeRect(transform, out min, out max);
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	// Moves the content by the offset and the panel's clip the other way, as NGUI does.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			panel.clipOffset = co;
		}
	}
}
