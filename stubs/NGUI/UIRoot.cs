// NGUI stand-in (UIRoot): the top of the UI; scales itself so manualHeight units span the screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 1280;

	public int activeHeight { get { return manualHeight; } }

	// As in NGUI, the root's scale is 2 / activeHeight: one world unit is half the screen height.
	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		if (activeHeight <= 0) return;
		float size = 2f / activeHeight;
		transform.localScale = new Vector3(size, size, size);
	}

	// Virtual height of the screen: the active root's manualHeight, 1280 when there is no root.
	internal static int VirtualHeight()
	{
		UIRoot root = Object.FindObjectOfType<UIRoot>();
		return root != null && root.activeHeight > 0 ? root.activeHeight : 1280;
	}
}
