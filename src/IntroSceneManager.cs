/*
 * Holds the intro scene's loading flow until the map can open. Awake subscribes to the transform
 * manager's static fade-out event and to the Facebook-connected and buddy-list notifications.
 * Start resets the flags and, when asset bundles are used, also subscribes to bundle loading.
 * Without bundles, the buddy list alone calls MoveToMapScene, which clears and hides the loading
 * panel; with bundles, whichever of the two notifications arrives second calls it. startGame
 * clears the just-started flag and asks the transform manager for the "map new" scene.
 */
using UnityEngine;

public class IntroSceneManager : MonoBehaviour 
{

	private UIAtlas		atlas		= null;
	private System.DateTime	startTime;
	
	public GameObject buttonFacebook;

    private bool isBuddyListUpdated;
    private bool isAssetsBundleLoaded;

    void Awake()
    {
        IntroSceneTransformManager.fadeOutEndEvent += fadeOutEnded;
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnBuddyListUpdated, Message.BuddyListUpdated);

    }


	void Start()	{

        isBuddyListUpdated = false;
        isAssetsBundleLoaded = false;
        if (AssetBundleManager.UseAssetBundle)
        {
            SceneSingleton<NotificationCenter>.Instance.AddObserver(OnAssetsBundleLoaded, Message.AssetsBundleLoaded);
        }
        startTime = System.DateTime.Now;
	}

	private void fadeOutEnded()
	{
		// effect가 나타나는 타이밍
		MapSceneSound.Play.playBGM();
		// The event is static, so the handler is removed after its first call and the background
		// music starts once per subscription.
		IntroSceneTransformManager.fadeOutEndEvent -= fadeOutEnded;

		IntroSceneEffectManager effectManager = IntroSceneEffectManager.Instance;
		if (effectManager != null)
		{
		}
	}

	public void startGame()
	{
		moveScene();
	}

	private void moveScene()
	{
		if (ProcessSaveManager.sharedManager.isGameJustStarted)
		{
			ProcessSaveManager.sharedManager.isGameJustStarted = false;
		}
        IntroSceneTransformManager.moveScene("map new");
	}

    private void MoveToMapScene()
    {
        LoadingPanel.Status(string.Empty);
        LoadingPanel.Hide();
    }

    protected void OnFacebookConnected(Notification notification)
    {
        Debug.Log("IntroSceneManager::OnFacebookConnected");
        bool result = (bool)notification.userInfo["result"];
        if (!result)
        {
        }
    }

    protected void ShowFacebookStartButton()
    {
        buttonFacebook.SetActive(true);
    }

    protected void OnBuddyListUpdated(Notification notification)
    {
        Debug.Log("OnBuddyListUpdated");
        if (!AssetBundleManager.UseAssetBundle)
        {
            MoveToMapScene();
        }
        else
        {
            // Recording the arrival lets OnAssetsBundleLoaded finish the flow if bundles are still
            // loading at this point.
            isBuddyListUpdated = true;
            if (isAssetsBundleLoaded)
            {
                MoveToMapScene();
            }
            else
            {
                LoadingPanel.Status("loading");
            }
        }
    }

    protected void OnAssetsBundleLoaded(Notification notification)
    {
        Debug.Log("OnAssetsBundleLoaded");
        isAssetsBundleLoaded = true;
        if (isBuddyListUpdated)
        {
            MoveToMapScene();
        }
    }
}
