/*
 * Each read of Panel searches the scene for a UIPanelFinder and returns the UIPanel on that
 * object.
 */
using UnityEngine;

public class UIPanelFinder : MonoBehaviour {
	
	public static UIPanel Panel {
		get {
			UIPanelFinder p = (UIPanelFinder)FindObjectOfType(typeof(UIPanelFinder));		
			UIPanel panel = p.gameObject.GetComponent<UIPanel>();
			return panel;
		}
	}
}
