// NGUI stand-in (UIButton): runs its onClick delegates when it gets OnClick and is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// As in NGUI: enabled and its collider (if any) on; setting it switches the collider, else the component.
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			BoxCollider col = GetComponent<BoxCollider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			BoxCollider col = GetComponent<BoxCollider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}
