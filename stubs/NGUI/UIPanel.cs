// NGUI stand-in (UIPanel): groups widgets; keeps alpha, depth and clip region, draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;

	// Clip region (x, y = centre, z, w = size); a zero size means the panel does not clip.
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	// The clip size when the panel clips, else the screen in the UIRoot's virtual units.
	public Vector2 GetViewSize()
	{
		if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
			return new Vector2(baseClipRegion.z, baseClipRegion.w);
		float h = UIRoot.VirtualHeight();
		return new Vector2(Screen.width * h / Screen.height, h);
	}
}
