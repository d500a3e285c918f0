using System.Collections.Generic;

/// <summary>
/// Play counters kept by achievement type (coins bought, items used, blocks busted...) for the
/// store's achievement service, which is outside code: each change is written through CGLog. The
/// counters live for the run; per-phase ones are reset by the board. The saved, rewarded
/// achievements are AchievementExManager's, keyed by category.
/// </summary>
public class AGAchievementManager
{
	private static AGAchievementManager singletonInstance;
	public static AGAchievementManager sharedManager {
		get {
			if(singletonInstance == null) {
				singletonInstance = new AGAchievementManager();
			}
			return singletonInstance;
		}
	}
	
	private Dictionary<EAchievementType, int> valueDic = new Dictionary<EAchievementType, int>();
	
	/// <summary>
	/// A type never set counts as 0.
	/// </summary>
	public void addValue(EAchievementType _type, int _value) {
		int current = 0;
		valueDic.TryGetValue(_type, out current);
		setValue(_type, current + _value);
	}
	
	public void setValue(EAchievementType _type, int _value) {
		valueDic[_type] = _value;
		CGLog.Normal("ACHIEVEMENT " + _type + " : " + _value);
	}
	
	public void resetValue(EAchievementType _type) {
		valueDic.Remove(_type);
	}
}
