// NGUI stand-in (UICamera): the touch state the game reads (lastTouchPosition, currentTouch,
// fallThrough) and the event dispatch.
//
// Host-facing dispatch (not NGUI's API; the host calls it for its press/drag/release/click commands):
//   Press(screen)   OnPress(true) to the object under the point, or to fallThrough when none
//   Drag(screen)    OnDrag(delta) to the pressed object
//   Release(screen) OnPress(false) to the pressed object, then OnClick when the touch moved less
//                   than clickThreshold pixels and ended over the same object
//   Click(target)   OnPress(true), OnPress(false), OnClick to target (false if target takes no events)
//   ObjectAt(screen) the hit test: active objects with an enabled BoxCollider or a UIButton, whose
//                   area (its widget, else the widgets below it, else the collider's box) holds the
//                   point, visible (final alpha > 0.001) and not a disabled button; the topmost by
//                   panel depth, then widget depth, then the one made last (a popup over what was
//                   there before it, a popup's buttons over its background).
//   WorldToScreen(world) screen pixels of a world point: the UIRoot maps manualHeight units to
//                   Screen.height, origin at the screen centre, y up.
// Messages go to every component of the object (SendMessage, no receiver required); currentTouch
// is set while a message is sent and null otherwise.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public GameObject current;
	}

	public static Vector2 lastTouchPosition = Vector2.zero;
	public static MouseOrTouch currentTouch = null;
	public static GameObject fallThrough;

	// A release farther than this from the press is not a click (NGUI's touch default).
	public static float clickThreshold = 40f;

	static MouseOrTouch mTouch;

	public static void Press(Vector2 screen)
	{
		GameObject target = ObjectAt(screen);
		if (target == null) target = fallThrough;
		mTouch = new MouseOrTouch { pos = screen, pressed = target, current = target };
		lastTouchPosition = screen;
		Notify(mTouch, target, "OnPress", true);
	}

	public static void Drag(Vector2 screen)
	{
		if (mTouch == null) return;
		MoveTo(screen);
		if (mTouch.delta != Vector2.zero)
			Notify(mTouch, mTouch.pressed, "OnDrag", mTouch.delta);
	}

	public static void Release(Vector2 screen)
	{
		if (mTouch == null) return;
		MoveTo(screen);
		MouseOrTouch touch = mTouch;
		mTouch = null;
		Notify(touch, touch.pressed, "OnPress", false);
		if (touch.totalDelta.magnitude < clickThreshold && touch.current == touch.pressed)
			Notify(touch, touch.pressed, "OnClick", null);
	}

	public static bool Click(GameObject target)
	{
		if (target == null || !target.activeInHierarchy || !TakesEvents(target)) return false;
		Vector2 screen = WorldToScreen(target.transform.position);
		MouseOrTouch touch = new MouseOrTouch { pos = screen, pressed = target, current = target };
		lastTouchPosition = screen;
		Notify(touch, target, "OnPress", true);
		Notify(touch, target, "OnPress", false);
		Notify(touch, target, "OnClick", null);
		return true;
	}

	static void MoveTo(Vector2 screen)
	{
		mTouch.delta = screen - mTouch.pos;
		mTouch.pos = screen;
		mTouch.totalDelta += mTouch.delta;
		GameObject over = ObjectAt(screen);
		mTouch.current = over != null ? over : fallThrough;
		lastTouchPosition = screen;
	}

	static void Notify(MouseOrTouch touch, GameObject go, string message, object arg)
	{
		if (go == null || !go.activeInHierarchy) return;
		currentTouch = touch;
		try
		{
			if (arg == null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			currentTouch = null;
		}
	}

	public static Vector2 WorldToScreen(Vector3 world)
	{
		float perUnit = PixelsPerWorldUnit();
		return new Vector2(Screen.width * 0.5f + world.x * perUnit, Screen.height * 0.5f + world.y * perUnit);
	}

	static float PixelsPerWorldUnit()
	{
		UIRoot root = Object.FindObjectOfType<UIRoot>();
		float h = root != null && root.activeHeight > 0 ? root.activeHeight : 1280f;
		float s = root != null ? root.transform.lossyScale.y : 1f;
		if (s == 0f) s = 1f;
		return Screen.height / (h * s);
	}

	public static GameObject ObjectAt(Vector2 screen)
	{
		GameObject best = null;
		int bestPanel = int.MinValue, bestDepth = int.MinValue;
		HashSet<GameObject> seen = new HashSet<GameObject>();
		List<GameObject> candidates = new List<GameObject>();
		foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
			if (c.enabled && seen.Add(c.gameObject)) candidates.Add(c.gameObject);
		foreach (UIButton b in Object.FindObjectsOfType<UIButton>())
			if (seen.Add(b.gameObject)) candidates.Add(b.gameObject);

		foreach (GameObject go in candidates)
		{
			if (!go.activeInHierarchy || !TakesEvents(go) || !Contains(go, screen)) continue;
			UIPanel panel = go.GetComponentInParent<UIPanel>();
			int pd = panel != null ? panel.depth : 0;
			int wd = RaycastDepth(go);
			if (best == null || pd > bestPanel || (pd == bestPanel && (wd > bestDepth || (wd == bestDepth && go.GetInstanceID() > best.GetInstanceID()))))
			{
				best = go;
				bestPanel = pd;
				bestDepth = wd;
			}
		}
		return best;
	}

	// Visible, and not a disabled button or a disabled collider.
	static bool TakesEvents(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;
		BoxCollider col = go.GetComponent<BoxCollider>();
		if (col != null && !col.enabled) return false;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return w.enabled && w.finalAlpha > 0.001f;
		UIRect rect = go.GetComponentInParent<UIRect>();
		return rect == null || rect.finalAlpha > 0.001f;
	}

	// The object's widget depth, else the lowest depth of the widgets below it (as NGUI ranks hits).
	static int RaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return w.depth;
		int depth = int.MaxValue;
		foreach (UIWidget c in go.GetComponentsInChildren<UIWidget>())
			if (c.enabled && c.depth < depth) depth = c.depth;
		return depth == int.MaxValue ? 0 : depth;
	}

	// Whether the screen point falls in the object's area: its widget's rectangle, else the rectangle
	// around the widgets below it (NGUI sizes a button's collider so), else its collider's box.
	static bool Contains(GameObject go, Vector2 screen)
	{
		Vector3 min, max;
		Vector2 lo, hi;
		UIWidget w = go.GetComponent<UIWidget>();
		BoxCollider col = go.GetComponent<BoxCollider>();
		if (w != null)
		{
			Vector4 r = w.localRect;
			min = new Vector3(r.x, r.y, 0f);
			max = new Vector3(r.x + r.z, r.y + r.w, 0f);
		}
		else if (UIWidget.RelativeRect(go.transform, out lo, out hi))
		{
			min = lo;
			max = hi;
		}
		else if (col != null)
		{
			min = col.center - col.size * 0.5f;
			max = col.center + col.size * 0.5f;
		}
		else return false;

		Transform t = go.transform;
		Vector2 a = WorldToScreen(t.TransformPoint(min));
		Vector2 b = WorldToScreen(t.TransformPoint(max));
		return screen.x >= Mathf.Min(a.x, b.x) && screen.x <= Mathf.Max(a.x, b.x)
			&& screen.y >= Mathf.Min(a.y, b.y) && screen.y <= Mathf.Max(a.y, b.y);
	}
}
