/*
 * Holds mailbox messages across scene loads. setMessageBoxItemsFromServer clears the list and
 * rebuilds it from server dictionaries through the two addMessage overloads. The popup then reads
 * messages by index and count, and item cells remove entries by message id. Awake leaves a single
 * instance alive.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.MiniJSON;

public class MessageBoxManager : SceneSingleton<MessageBoxManager>
{
	List<MessageItem> _listMessage;
	
	public MessageBoxManager()
	{
		_listMessage =new List<MessageItem>();
	}
	
	/// <summary>
	/// Any extra instance destroys its own GameObject and stops; the survivor is renamed to its
	/// type name and kept with DontDestroyOnLoad.
	/// </summary>
	private void Awake()
	{  
        MessageBoxManager[] obj = FindObjectsOfType<MessageBoxManager>();
        if(obj.Length > 1)
        {
            Destroy(gameObject);
            return;
        }
		
		gameObject.name = GetType().ToString();
		DontDestroyOnLoad(this);
	}
	
	// 新增訊息
	public void addMessage( MessageItem.MessageType message_type, string message_id, string user_id, string name, string photo_url, long remain_time, string meta_data )
	{
		if( _listMessage == null )
		{
			return;
		}
		
		MessageItem message = new MessageItem( message_type, message_id, user_id, name, photo_url, remain_time );
		message.metadata = meta_data;
		
		if( message != null )
		{
			_listMessage.Add(message);
		}
	}
	
	// 新增訊息 - 有Gift資料用的
	public void addMessage( MessageItem.MessageType message_type, string message_id, string user_id, string name, string photo_url, long remain_time, string meta_data, int item_type, int item_index, int display_item_type, int display_item_value )
	{
		if( _listMessage == null )
		{
			return;
		}
		
		MessageItem message = new MessageItem( message_type, message_id, user_id, name, photo_url, remain_time );
		message.metadata = meta_data;
		
		MessageItem.Gift gift = new MessageItem.Gift( item_type,item_index, display_item_type, display_item_value );
		message.gift = gift;

		if( message != null )
		{
			_listMessage.Add(message);
		}
	}
	
	// 訊息數量
	public int messageCount
	{
		get 
		{
			if( _listMessage == null )
			{
				return 0;
			}
			
			return _listMessage.Count;
		}
	}
	
	// 未讀取的訊息數量
	public int unreadMessageCount
	{
		get 
		{
			if( _listMessage == null )
			{
				return 0;
			}
			
			int count = 0;
				
			// MessageBoxPopup marks each message read as it builds its row, so this counts only
			// messages not yet shown.
			foreach( MessageItem message in _listMessage )
			{
				if(!message.read)
				{
					count++;
				}
			}
			
			return count;
		}
	}
	
	// 取得訊息
	public MessageItem getMessage( int index )
	{
		if( _listMessage == null )
		{
			return null;
		}
		
		// An index at or past the end returns null instead of throwing.
		if( _listMessage.Count <= index )
		{
			return null;
		}
		
		return _listMessage[index];
	}
	
	// 搜尋該訊息
	public MessageItem findMessage( string message_id )
	{
		// Linear search that returns the first message with that id, or null.
		foreach( MessageItem message in _listMessage )
		{
			if( message.message_id.Equals(message_id) )
			{
				return message;
			}
		}
		
		return null;
	}
	
	// 移除該訊息
	public void removeMessage( string message_id )
	{
		foreach( MessageItem message in _listMessage )
		{
			if( message.message_id.Equals(message_id) )
			{
				// The break right after Remove is required, because continuing a foreach over a
				// modified List throws. Only the first match is removed.
				_listMessage.Remove(message);
				break;
			}
		}
	}
	
	// 移除所有訊息
	public void removeAllMessage()
	{
		_listMessage.Clear();
	}
	
	// 向NetworkManager拿MessageItem的所有資料並存進來這邊
	public void setMessageBoxItemsFromServer( List<object> messages )
	{
		Debug.Log( "setMessageBoxItemsFromServer" );
		
		removeAllMessage();
			
		// The typed foreach casts each element to Dictionary<string, object> and throws on
		// anything else. message_type, message_id and expiredAt are required; the sender fields
		// and metadata default to an empty string when absent.
		foreach( Dictionary<string, object> dicMail in messages )
		{
			int message_type     = System.Convert.ToInt32(dicMail["message_type"]);
			string message_id    = dicMail["message_id"] as string;
			string sender_fbid   = string.Empty;
			if( dicMail.ContainsKey( "sender_fbid" ) )
			{
				sender_fbid = dicMail["sender_fbid"] as string;
			}
			string sender_name   = string.Empty;
			if( dicMail.ContainsKey( "sender_fbname" ) )
			{
				sender_name = dicMail["sender_fbname"] as string;
			}
			string sender_photo  = string.Empty;
			if( dicMail.ContainsKey( "sender_fbphoto" ) )
			{
				sender_photo = dicMail["sender_fbphoto"] as string;
			}
			// expiredAt is divided by 1000, and server time is subtracted below. The difference
			// becomes remain_time, which the cell reads as seconds: 1000000000 gives 1000000, and
			// with a serverTime of 996400 the result is 3600, shown as "1h".
			long   remain_time   = System.Convert.ToInt64(dicMail["expiredAt"]);
				   remain_time   = remain_time/1000;
			string meta_data     = string.Empty;   
			if( dicMail.ContainsKey( "metadata" ) )
			{
				meta_data = dicMail["metadata"] as string;
			}
			 
			// Item
			int item_type = -1;
			int item_index = -1;
			
			int display_item_type = -1;
			int display_item_value = -1;
			
			double offset = remain_time - ServerTimeManager.Instance.serverTime;
			
			// Only master gifts read the four item keys, which are then required; other types use
			// the overload without a gift.
			if( message_type == (int)MessageItem.MessageType.MT_RECV_MASTER_GIFT )
			{
				item_type  = System.Convert.ToInt32(dicMail["itemtype"]);
				item_index = System.Convert.ToInt32(dicMail["itemindex"]);
				
				display_item_type  = System.Convert.ToInt32(dicMail["displayitemtype"]);
				display_item_value = System.Convert.ToInt32(dicMail["displayitemvalue"]);
				
				addMessage( (MessageItem.MessageType)message_type, message_id, sender_fbid, sender_name, sender_photo, (long)offset, meta_data, item_type, item_index, display_item_type, display_item_value );
			}
			else
			{
				addMessage( (MessageItem.MessageType)message_type, message_id, sender_fbid, sender_name, sender_photo, (long)offset, meta_data );
			}
		}
		
		Debug.Log( "End :: setMessageBoxItemsFromServer " );
	}
}
