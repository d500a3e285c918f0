/*
 * Replaces every "##" in the attached label's text with the value's string form and stores the
 * result in value. If there is no UILabel, it does nothing.
 */
using UnityEngine;

public class UILocalizeValue : UILocalize {
	
	public void setStringWithValue (object _value) {
		UILabel label = gameObject.GetComponent<UILabel>();
		
		if (label != null) {
			string str = label.text.Replace("##", _value.ToString());
			value = str;	
		}
	}
	
	
}
