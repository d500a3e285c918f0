/*
 * On Awake, shifts this object 30 units down on accepted devices. An empty model zeroes its
 * position, and other devices leave it unchanged.
 */
using UnityEngine;

public class IPhoneXUI_Map : MonoBehaviour {
	// Use this for initialization

	void Awake(){

		if (string.IsNullOrEmpty (SystemInfo.deviceModel)) {
			this.gameObject.transform.localPosition = Vector3.zero;

			return;
		}

		if (Utility.IsIPhoneXDevice ()) {
			this.gameObject.transform.localPosition += new Vector3 (0, -30F, 0);
		} 
		else {
			
		}
	}
}
