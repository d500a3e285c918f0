// NGUI stand-in (UIRect): base of widgets and panels; holds the alpha the game sets and reads back.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// Alpha times the alpha of the nearest UIRect above (as NGUI composes it); used by the hit test.
	public virtual float finalAlpha
	{
		get
		{
			Transform t = transform.parent;
			UIRect pt = t != null ? t.GetComponentInParent<UIRect>() : null;
			return pt != null ? pt.finalAlpha * alpha : alpha;
		}
	}
}
