// iOS Native plugin stand-in (ISN_Result, IOSProductTemplate): the result base the game's ISN_LoadStoreResult derives from.
public class ISN_Result
{
	protected bool _IsSucceeded;

	public ISN_Result(bool IsResultSucceeded)
	{
		_IsSucceeded = IsResultSucceeded;
	}

	public bool IsSucceeded
	{
		get { return _IsSucceeded; }
	}
}

public class IOSProductTemplate
{
}
