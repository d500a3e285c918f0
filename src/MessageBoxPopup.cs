/*
 * Lists mailbox messages in a popup. initPopup subscribes to removal, Facebook-connection and
 * login notifications, and 0.1 seconds after sliding in it fetches the mailbox if the user is
 * logged in to Facebook. A successful fetch builds one MessageBoxItemCell per stored message under
 * the grid. Removing a cell triggers a notification that refreshes the count badge, and OnDestroy
 * unsubscribes all three observers.
 */
using UnityEngine;

using Facebook.Unity;

public class MessageBoxPopup : PopupDrawMove
{
	public UIGrid grid;
	public GameObject 	messageItemSample;
	public UISprite 	spriteMessageCountBg;
	public UILabel 		labelMessageCount;
	public GameObject 	objectNoMessage;
	public GameObject   objectFacebook;
	
	public MessageBoxPopup()
	{
	}
	
	protected override void initPopup()
	{
		// 增加Observer
		SceneSingleton<NotificationCenter>.Instance.AddObserver(
			OnRemoveMessageItem, 
			Message.RemoveMessageItem, 
			null );
		
		SceneSingleton<NotificationCenter>.Instance.AddObserver(
			OnFacebookConnected, 
			Message.FacebookConnected, 
			null );
		
		// 登入訊息
		SceneSingleton<NotificationCenter>.Instance.AddObserver(
			OnNetworkHandler_LoginCompleted, 
			Message.NetworkHandler_LoginCompleted, 
			null );
		
		// popup公用方法將自己滑出去
		base.initPopup();
		
		// 抓MessageBox資料
		Invoke("SelectMailBox",0.1f);
	} 
	
	void OnDestroy() 
	{
		if( SceneSingleton<NotificationCenter>.Instance != null )
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver( OnRemoveMessageItem );
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver( OnFacebookConnected );
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver( OnNetworkHandler_LoginCompleted );
		}
    }
	
	// set function to Ok or Cancel button 
	public void okButtonClicked()
	{
		moveOut(true);
	}
	
	// set function to Ok or Cancel button 
	public void closeButtonClicked()
	{
		moveOut(true);
	}
	
	// 抓MessageBox資料
	void SelectMailBox()
	{
		// Without a Facebook login nothing is fetched: the connect prompt is shown if assigned,
		// otherwise the empty notice.
		if( FBManager.sharedManager.IsLogin() )
		{
			LoadingPanel.Show();
			LoadingPanel.Status( Localization.Get("loading") );
			
			// The loading panel is hidden after parsing, whether or not parsing succeeded.
			SceneSingleton<NetworkHandlerEx>.Instance.selectMailBox(
				delegate (NetworkResult t) 
				{
					handleParseSelectMailBox(t);
					LoadingPanel.Hide();
				}
			);
		}
		else
		{
			if( objectFacebook != null )
			{
				objectFacebook.SetActive(true);
				objectNoMessage.SetActive(false);
			}
			else
			{
				objectNoMessage.SetActive(true);
			}
		}
	}
	
	// 初始化訊息
	private void initItem()
	{
		// Each cell gets the grid so it can remove itself later, and each message is marked read
		// as its cell is made.
		if( grid == null )
		{
			CGLog.Warning("grid object is not assign.");
			return;
		}

		for( int i = 0; i < SceneSingleton<MessageBoxManager>.Instance.messageCount; i++ )
		{
			MessageItem item = SceneSingleton<MessageBoxManager>.Instance.getMessage(i);
			item.read = true;
			
			GameObject itemCell = Instantiate(messageItemSample, new Vector3(0.0f,0.0f, 1.0f), Quaternion.identity) as GameObject;
			itemCell.transform.parent = grid.transform;
			itemCell.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
			itemCell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			MessageBoxItemCell cell = itemCell.GetComponent<MessageBoxItemCell>();
			cell.grid = grid;
			cell.initItem( item.photo_url, item.name, item.userid, item.message_id, item.message_type, item.remain_time, item.gift, item.metadata );
		}
		
		grid.Reposition();
		
		DisplayTabCount();
	}
	
	// 初始訊息箱資料
	private void handleParseSelectMailBox( NetworkResult t ) 
	{
		// 交給NetworkHandlerCallback處理
		if( NetworkHandlerCallback.onSelectMailBox( t ) )
		{
			// Cells are built 0.1 seconds later through Invoke by name, not inside the network
			// callback.
			Invoke("initItem",0.1f);
		}
	}
	
	// 更新Message Count
	private void DisplayTabCount()
	{
		// A count above zero shows the badge; zero hides it and shows the empty notice.
		int messageCount = SceneSingleton<MessageBoxManager>.Instance.messageCount;
		
		if( messageCount > 0 )
		{
			spriteMessageCountBg.gameObject.SetActive(true);
			labelMessageCount.text = messageCount.ToString();
		}
		else
		{
			spriteMessageCountBg.gameObject.SetActive(false);
			objectNoMessage.SetActive(true);
		}
	}
	
	private void OnRemoveMessageItem( Notification notification )
	{
		DisplayTabCount();
	}
	
	//Login Facebook Callback
    protected  void OnFacebookConnected( Notification notification )
    {
		// userInfo must hold a bool under "result"; a successful connection hides the Facebook
		// prompt, while the refetch waits for the login-completed notification.
		bool isLogin = (bool)notification.userInfo["result"];
		if( isLogin && objectFacebook != null )
		{
			objectFacebook.SetActive(false);
		}
    }
	
	// 登入訊息
	protected void OnNetworkHandler_LoginCompleted( Notification notification )
	{
		// 抓MessageBox資料
		SelectMailBox();
	}
}
