/*
 * Holds one friend entry: its source, id, name, photo URL or texture, star total, stage, whether
 * it is the local player, and a last-send value. Every field except the source can be changed
 * after construction.
 */
using UnityEngine;

public class Buddy  
{ 
    public enum BuddyType
    {
        TYPE_UNKNOWN = 0,
        TYPE_FACEBOOK = 1,
        TYPE_GAMECENTER = 2,
    }                                                                                                                                  

    //BuddyType 
    private BuddyType _buddy_type;

    //FriendID 
    private string _id;

    private string _name;

    //큰사이즈의 기본 이미지 URL
    private string _photo_url;

    //친구의 프로필 이미지
    private Texture2D _photo_texture;

     //the star score of this user --> it is for sort_score 
    private int _total_star_count;

    //(헷갈림 주의) 현재 이 사람이 깬 '''다음번'''  스테이지 
    private int _stage;

    private bool _isMe;

    private double _last_send_dt;

    

    /// <summary>
    /// Star count and stage default to -1 when not given; texture defaults to null and the
    /// last-send value to zero.
    /// </summary>
    public Buddy(BuddyType buddy_type, string id, string name, string photo_url, Texture2D photo_texture=null, 
                 int total_star_count = -1, int stage = -1, bool isMe = false,
                 double last_send_dt = 0.0f)
    {
        _buddy_type = buddy_type;
        _id = id;
        _name = name;
        _photo_url = photo_url;
        _photo_texture = photo_texture;
        _total_star_count = total_star_count;
        _stage = stage; 
        _isMe = isMe;
        _last_send_dt = last_send_dt;
    }

    //property
    public BuddyType buddy_type { get { return _buddy_type; } }
    public string id { get { return _id; } set { _id = value; } } 
    public string name { get { return _name; } set { _name = value; } } 
    public string photo_url { get { return _photo_url; } set{ _photo_url = value; } }    
    public Texture2D photo_texture { get { return _photo_texture; } set{ _photo_texture = value; } }    
    public int total_star_count { get { return _total_star_count; } set{ _total_star_count = value; } }    
    public int stage { get { return _stage; } set{ _stage = value; } }
    public bool isMe { get { return _isMe; } set { _isMe = value; } }
    public double last_send_dt { get { return _last_send_dt; } set { _last_send_dt = value; } }
    
}
