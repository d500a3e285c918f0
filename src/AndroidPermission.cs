/// <summary>
/// Names of the Android permissions the game asks for.
/// </summary>
public class AndroidPermission
{
	public static string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
}
