/*
 * Holds the data for one mailbox message: type, ids, sender name and photo URL, remaining seconds,
 * read flag, optional gift and the raw JSON metadata string. Everything except the type can be
 * changed after construction.
 */
using UnityEngine;

public class MessageItem
{
    /// <summary>
    /// Server message_type integers are cast straight to this enum, so member order fixes the
    /// values, from MT_RECV_HEART as 0 to MT_REQ_TICKET as 4.
    /// </summary>
    public enum MessageType
	{
		MT_RECV_HEART,
		MT_REQ_HEART,
		
		// 禮物
		MT_RECV_MASTER_GIFT,
		
		// 訊息箱 - 票折現的票
		MT_RECV_TICKET,
		
		// 訊息箱 - 請求票折現的票
		MT_REQ_TICKET
	}
		
	// class member
	private MessageType _message_type;
	private string 	    _msg_id;
	private string 	    _user_id;
	private string 	    _name;
	private string 	    _photo_url;
	private long	    _remina_time;
	private bool 		_read;
	private Gift        _gift;
	private string      _meta_data;

	public class Gift
	{
		/// <summary>
		/// Compared with ResourceExchangeOfferService.ETargetItemType values to choose coin, energy
		/// or item; display_item_vlaue is the amount shown and credited.
		/// </summary>
		public int display_item_type;
		public int display_item_vlaue;
		
		// 告知是那個道具，存道具的Index
		public int item_kind;
		public int item_index;
		
		/// <summary>
		/// The first argument is stored as item_kind.
		/// </summary>
		public Gift( int _item_type, int _item_index, int _display_item_type, int _display_item_value )
		{
			// 道具
			item_kind = _item_type;
			item_index = _item_index;
			
			// 據此對應圖檔
			display_item_type = _display_item_type;
			display_item_vlaue = _display_item_value;
		}
	}
	
	public MessageItem( MessageType message_type, string msg_id, string user_id, string name, string photo_url, long remain_time )
	{
		_message_type = message_type;
		_msg_id = msg_id;
		_user_id = user_id;
		_name = name;
		_photo_url = photo_url;
		// New messages start unread; the caller sets gift and metadata afterwards.
		_read = false;
		
		_remina_time = remain_time;
	}
	
	// Get message type
	public MessageType message_type 
	{
       get { return _message_type; }
    }
	
	// Message id
	public string message_id 
	{
       get { return _msg_id; }
	   set { _msg_id = value; }
    }
	
	// User id
	public string userid 
	{
       get { return _user_id; }
	   set { _user_id = value; }
    }
	
	// Name
	public string name 
	{
		get { return _name; }
		set { _name = value; }
	}
	
	// Photo url
	public string photo_url 
	{
		get { return _photo_url; }
		set { _photo_url = value; }
	}
	
	// is read messae
	public bool read
	{
		get { return _read; }
		set { _read = value; }
	}
	
	// 剩餘時間
	public long remain_time
	{
		get { return _remina_time; }
		set { _remina_time = value; }
	}
	
	// 禮物設定與存取
	public Gift gift
	{
		get { return _gift; }
		set { _gift = value; }
	}
	
	// Meta Data
	public string metadata
	{
		get { return _meta_data; }
		set { _meta_data = value; }
	}
}
