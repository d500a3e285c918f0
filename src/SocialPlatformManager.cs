/*
 * Chooses and drives the social service used for leaderboards and achievements: GameCircle when
 * Utility.ANDROID_AMAZON is set, Google Play Games otherwise. Awake picks the type.
 * InitSocialPlatform must then be called to activate that platform, store it and sign the user in.
 * The UI methods sign in on demand and show nothing if sign-in fails. The report methods ignore an
 * empty id and only log the outcome.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public enum AndroidPlatformType{
	None,
	PlayGames,
	GameCircle,
};

public class SocialPlatformManager : Singleton< SocialPlatformManager > {

	/// <summary>
	/// This field is static, so the choice made in Awake is shared. While it is None,
	/// InitSocialPlatform activates nothing and keeps whatever Social.Active already holds.
	/// </summary>
	public static AndroidPlatformType androidPlatformType	= AndroidPlatformType.None;
	public ISocialPlatform activePlatform;

	void Awake(){
		if (Utility.ANDROID_AMAZON) {
			androidPlatformType = AndroidPlatformType.GameCircle;
		} else {
			androidPlatformType	= AndroidPlatformType.PlayGames;
		}
	}

	/// <summary>
	/// This stays false until InitSocialPlatform has stored activePlatform, even if Social itself
	/// reports a signed-in user.
	/// </summary>
	public bool IsPlayerAuthenticated{
		get{
			return ((activePlatform != null && activePlatform.localUser != null && activePlatform.localUser.authenticated) ? true : false);
		}
	}

	public void InitSocialPlatform(){
		if (androidPlatformType == AndroidPlatformType.PlayGames) {
			GooglePlayGames.PlayGamesPlatform.Activate();
		} else if (androidPlatformType == AndroidPlatformType.GameCircle) {
			// GameCircleManager is added as a child of a new root object named GameCircleManager
			// before GameCircleSocial becomes the active Social platform.
			GameObject obj = new GameObject("GameCircleManager");
			NGUITools.AddChild<GameCircleManager>(obj);
			Social.Active = GameCircleSocial.Instance;
		}

		activePlatform = Social.Active;
		Social.localUser.Authenticate(DefaultAuthenticateCallback);
	}

	public void ShowLeaderboardUI(){
		if( Social.localUser.authenticated ) {
			Social.ShowLeaderboardUI();
		} else{
			Social.localUser.Authenticate((bool success)=>{
					if(success){
						Social.ShowLeaderboardUI();
					}
				});
		}
	}

	public void ShowAchievementUI()
	{
		if( Social.localUser.authenticated ) {
			Social.ShowAchievementsUI();
		} else{
			Social.localUser.Authenticate((bool success)=>{
					if(success){
						Social.ShowAchievementsUI();
					}
				});
		}
	}

	public void ReportProgress(string id, float value)
	{
		if (string.IsNullOrEmpty(id)) {
			return;
		}

		Social.ReportProgress(id, value, (bool success) => {
			if(success){      
				Debug.Log("SocialPlatformManager.ReportProgress Complete");
				Debug.Log(string.Format("id : {0} - percent : {1}", id, value));
			}
			else{
				Debug.LogWarning("SocialPlatformManager.ReportProgress Fail");
				Debug.Log(string.Format("id : {0} - percent : {1}", id, value));
			}
		});
	}
	
	public void ReportScore(int value, string id)
	{
		if (string.IsNullOrEmpty(id)) {
			return;
		}
		
		Social.ReportScore(value, id, (bool success) => {
			if(success){      
				Debug.Log("SocialPlatformManager.ReportScore Complete");
				Debug.Log(string.Format("id : {0} - value : {1}", id, value));
			}
			else{
				Debug.LogWarning("SocialPlatformManager.ReportScore Fail");
				Debug.Log(string.Format("id : {0} - value : {1}", id, value));
			}
		});
	}

	public void DefaultAuthenticateCallback(bool success){
		if(success){      
			Debug.Log("SocialPlatform Authenticate Complete");
		}
		else{
			Debug.LogWarning("SocialPlatform Authenticate Fail");
		}
	}
}
