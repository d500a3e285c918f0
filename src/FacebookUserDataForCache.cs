/// <summary>
/// A Facebook friend's id, name and photo address, cached by FBManager while it loads the friend
/// list.
/// </summary>
public class FacebookUserDataForCache
{
	public string fbid;
	public string fbname;
	public string fbphoto;

	public FacebookUserDataForCache(string _fbid, string _fbname, string _fbphoto)
	{
		fbid = _fbid;
		fbname = _fbname;
		fbphoto = _fbphoto;
	}
}
