/// <summary>
/// Store a cash purchase went through; sent to the server as its number.
/// </summary>
public enum PurchaseType
{
	PurchaseType_facebook = 0,
}
