/// <summary>
/// The saved play-data log. reset drops it, leaving progress and scores alone.
/// </summary>
public class DataLogManager
{
	private static DataLogManager singletonInstance;
	public static DataLogManager sharedManager {
		get {
			if(singletonInstance == null) {
				singletonInstance = new DataLogManager();
			}
			return singletonInstance;
		}
	}
	
	private const string dataLogPath = "dataLog";
	
	public void reset() {
		Utility.resetSavedData(dataLogPath);
		CGLog.Normal("DATA LOG RESET");
	}
}
