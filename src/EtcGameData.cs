using UnityEngine;
using System.Xml;

/// <summary>
/// Game-wide settings from the first row of the etc table. Until the table is loaded the values
/// are the defaults below.
/// </summary>
public class EtcGameData {
	// Seconds for one heart to refill.
	float mStaminaChargeTime = 1800.0f;

	public void setDataByXmlNode (XmlNode _n) {
		mStaminaChargeTime = Utility.XmlParseFloat(_n, "staminaChargeTime");
	}

	// Property
	public float staminaChargeTime {
		get { return mStaminaChargeTime; }
	}
}
