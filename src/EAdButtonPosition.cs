/// <summary>
/// Where an ad button sits. The value is the index of its row in the ad reward table; Invalid
/// has no row.
/// </summary>
public enum EAdButtonPosition {
	Invalid = -1,
	TicketUnlock = 0,
}
