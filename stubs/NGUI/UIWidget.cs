// NGUI stand-in (UIWidget): a rectangle with color, alpha, size, depth and pivot; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }

	public int width { get { return mWidth; } set { mWidth = value < 2 ? 2 : value; } }

	public int height { get { return mHeight; } set { mHeight = value < 2 ? 2 : value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public virtual Texture mainTexture { get { return null; } set { } }

	// Changing the pivot keeps the rectangle where it was by moving the transform, as NGUI does.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = PivotOffset(mPivot);
			Vector2 after = PivotOffset(value);
			mPivot = value;
			Transform t = transform;
			Vector3 ls = t.localScale;
			Vector3 pos = t.localPosition;
			pos.x += (after.x - before.x) * mWidth * ls.x;
			pos.y += (after.y - before.y) * mHeight * ls.y;
			t.localPosition = pos;
		}
	}

	// Rounds the position and resets the scale to one; sprites and textures also take their art's size.
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(ls.x < 0f ? -1f : 1f, ls.y < 0f ? -1f : 1f, 1f);
	}

	// Pivot as a fraction of the size: x 0 = left .. 1 = right, y 0 = bottom .. 1 = top.
	internal static Vector2 PivotOffset(Pivot p)
	{
		float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f
			: (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f
			: (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}

	// The widget's rectangle in its own transform's space: x, y = bottom-left corner, z, w = size.
	internal Vector4 localRect
	{
		get
		{
			Vector2 po = PivotOffset(mPivot);
			return new Vector4(-po.x * mWidth, -po.y * mHeight, mWidth, mHeight);
		}
	}

	// The rectangle around the active widgets at and below root, in root's space (positions and
	// scales only); false when there are none.
	internal static bool RelativeRect(Transform root, out Vector2 min, out Vector2 max)
	{
		bool any = false;
		min = max = Vector2.zero;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector4 r = w.localRect;
			Vector3 a = new Vector3(r.x, r.y, 0f), b = new Vector3(r.x + r.z, r.y + r.w, 0f);
			for (Transform t = w.transform; t != null && t != root; t = t.parent)
			{
				a = Vector3.Scale(a, t.localScale) + t.localPosition;
				b = Vector3.Scale(b, t.localScale) + t.localPosition;
			}
			Vector2 lo = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
			Vector2 hi = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
			if (!any) { min = lo; max = hi; any = true; continue; }
			min = new Vector2(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y));
			max = new Vector2(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y));
		}
		return any;
	}
}
