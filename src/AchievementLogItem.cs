/// <summary>
/// One category's achievement progress as sent to the server: the value reached and how many of its
/// steps were claimed. The field names are the JSON keys the server sends back.
/// </summary>
public class AchievementLogItem
{
	public string category;
	public int value;
	public int rewardcount;
}
