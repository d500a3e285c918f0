using UnityEngine;

namespace Host
{
	/// <summary>
	/// A button the editor wires to open a popup: each tap adds a copy of the sample under the UI
	/// panel, as the game opens its other popups, named as the sample.
	/// </summary>
	public class PopupButton : MonoBehaviour
	{
		public GameObject popupSample;

		void OnClick()
		{
			NGUITools.AddChild(UIPanelFinder.Panel.gameObject, popupSample).name = popupSample.name;
		}
	}
}
