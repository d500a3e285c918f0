// iOS Native plugin stand-in (ISN_Result, IOSProductTemplate): the result base the game's ISN_LoadStoreResult derives from.
public class ISN_Result
{
	public ISN_Result(bool IsResultSucceeded)
	{
	}
}

public class IOSProductTemplate
{
}
