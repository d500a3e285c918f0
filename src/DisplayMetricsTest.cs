/*
 * Shows the Android display width and height in pixels, the X and Y DPI, and the size in inches on
 * a UILabel on the same GameObject, if one is there.
 */
using UnityEngine;

public class DisplayMetricsTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		string metricsText = "WIDTH: " + DisplayMetricsAndroid.WidthPixels + "\n" +
								"HEIGHT: " + DisplayMetricsAndroid.HeightPixels + "\n" +
								"X-DPI: " + DisplayMetricsAndroid.XDPI + "\n" +
								"Y-DPI: " + DisplayMetricsAndroid.YDPI + "\n" +
								"Inches: " + DisplayMetricsAndroid.Inches;
		UILabel label = gameObject.GetComponent<UILabel>();
		if (label != null) {
			label.text = metricsText;
		}
	}
}
