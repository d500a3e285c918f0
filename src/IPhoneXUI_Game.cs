/*
 * On Awake, moves this UI 10 units down and scales it to 0.8 on devices Utility.IsIPhoneXDevice
 * accepts; other or unnamed devices get zero position and unit scale.
 */
using UnityEngine;

public class IPhoneXUI_Game : MonoBehaviour {

	void Awake(){

		if (string.IsNullOrEmpty (SystemInfo.deviceModel)) {
			this.gameObject.transform.localPosition = Vector3.zero;
			this.gameObject.transform.localScale = Vector3.one;

			return;
		}

		if (Utility.IsIPhoneXDevice ()) {
			this.gameObject.transform.localPosition += new Vector3 (0, -10f, 0);
			this.gameObject.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
		} 
		else {
			this.gameObject.transform.localPosition = Vector3.zero;
			this.gameObject.transform.localScale = Vector3.one;
		}
	}
}
