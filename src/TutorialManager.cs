/*
 * Creates one shared TutorialManager on first access and returns that same instance afterwards.
 */
using UnityEngine;

public class TutorialManager {

	static TutorialManager singletonInstance = null;
	
	public static TutorialManager sharedManager {
		get {
			
			if (singletonInstance == null) {
				singletonInstance = new TutorialManager();		
				
				if (singletonInstance == null) {
					CGLog.Normal ("TutorialManager make FAIL.");	
				}			
			}
			
			return singletonInstance;
		}
	}
	
}
