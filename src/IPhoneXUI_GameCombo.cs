/*
 * On Awake, shifts this object 20 units down on devices Utility.IsIPhoneXDevice accepts, and
 * zeroes its local position otherwise.
 */
using UnityEngine;

public class IPhoneXUI_GameCombo : MonoBehaviour {


	void Awake(){

		if (string.IsNullOrEmpty (SystemInfo.deviceModel)) {
			this.gameObject.transform.localPosition = Vector3.zero;

			return;
		}

		if (Utility.IsIPhoneXDevice ()) {
			this.gameObject.transform.localPosition += new Vector3 (0, -20F, 0);
		}
		else {

			this.gameObject.transform.localPosition = Vector3.zero;
		}
	}

}
