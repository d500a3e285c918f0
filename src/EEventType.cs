/// <summary>
/// Kind of a logged event (EventLogManager.saveEvent).
/// </summary>
public enum EEventType{
	BuyCoin,
	BuyStamina,
	NotEnoughStamina,
	GemPopupAppearAtItem,
	GemPopupAppearAtTicket,
	TicketUnlock,
	TicketOpen,
	Money0Error,
};
