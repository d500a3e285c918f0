/// <summary>
/// Kinds of reward a server gift shows (display_item_type of a mail's gift).
/// </summary>
public class ResourceExchangeOfferService
{
	public enum ETargetItemType
	{
		ETIT_Coin = 0,
		ETIT_Energy,
		ETIT_Item,
	}
}
