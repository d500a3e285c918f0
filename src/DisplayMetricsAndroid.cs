using UnityEngine;

/// <summary>
/// Size and density of the device's display. Off a device they are read from the screen the game
/// runs on; Inches is the diagonal, 0 when the density is unknown.
/// </summary>
public class DisplayMetricsAndroid
{
	public static int WidthPixels {
		get { return Screen.width; }
	}
	
	public static int HeightPixels {
		get { return Screen.height; }
	}
	
	public static float XDPI {
		get { return Screen.dpi; }
	}
	
	public static float YDPI {
		get { return Screen.dpi; }
	}
	
	public static float Inches {
		get {
			if(XDPI <= 0f || YDPI <= 0f) {
				return 0f;
			}
			float width = WidthPixels / XDPI;
			float height = HeightPixels / YDPI;
			return Mathf.Sqrt(width * width + height * height);
		}
	}
}
