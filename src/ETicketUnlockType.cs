/// <summary>
/// How a chapter ticket unlocks; the ticket table stores it as its number in the "type" column.
/// No kind is named anywhere yet.
/// </summary>
public enum ETicketUnlockType{
};
