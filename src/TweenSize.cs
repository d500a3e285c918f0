using UnityEngine;

/// <summary>
/// Tweens a widget's width and height together (TweenWidth and TweenHeight in one), e.g. a star
/// or a tile sprite growing from 1x1 to its size.
/// </summary>
public class TweenSize : UITweener {
	public Vector2 from = new Vector2(100f, 100f);
	public Vector2 to = new Vector2(100f, 100f);

	private UIWidget mWidget;

	public UIWidget cachedWidget {
		get {
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public Vector2 value {
		get { return new Vector2(cachedWidget.width, cachedWidget.height); }
		set {
			cachedWidget.width = Mathf.RoundToInt(value.x);
			cachedWidget.height = Mathf.RoundToInt(value.y);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>
	/// Starts from the widget's current size.
	/// </summary>
	public static TweenSize Begin(UIWidget widget, float duration, int width, int height) {
		TweenSize comp = UITweener.Begin<TweenSize>(widget.gameObject, duration);
		comp.from = new Vector2(widget.width, widget.height);
		comp.to = new Vector2(width, height);
		return comp;
	}
}
