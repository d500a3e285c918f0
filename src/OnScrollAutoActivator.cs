using UnityEngine;

/// <summary>
/// Part of the scrolling map (a background, a stage button) that is drawn only while it is near
/// the screen. MapPlateDraggable calls resetActive each time it moves the plate (movingPanel).
/// Only its widgets and its children's are switched on and off (children that the game shows or
/// hides keep their state); the objects stay active, so they still take touches.
/// </summary>
public class OnScrollAutoActivator : MonoBehaviour
{
	public GameObject movingPanel;
	// distance beyond the screen edge within which it is still drawn
	public float activeMargin = 200f;

	private bool isActive = true;

	void Start()
	{
		resetActive();
	}

	public void resetActive()
	{
		Transform panel = (movingPanel != null) ? movingPanel.transform : transform.parent;
		if (panel == null)
			return;

		// Its place in the plate's parent: the plate moves and scales it.
		float scale = panel.localScale.y;
		float posY = panel.localPosition.y + transform.localPosition.y * scale;

		float halfSize = activeMargin;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			halfSize += widget.height * 0.5f;
		}

		Vector2 windowSize = Utility.WindowSize;
		bool visible = Mathf.Abs(posY) <= windowSize.y * 0.5f + halfSize * scale;

		setActive(visible);
	}

	private void setActive(bool _active)
	{
		if (isActive == _active)
			return;

		isActive = _active;

		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			w.enabled = _active;
		}
	}
}
