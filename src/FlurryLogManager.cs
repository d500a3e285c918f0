/// <summary>
/// Events for the Flurry analytics service, which is outside code: each is written through CGLog
/// while the session started by startFlurry runs.
/// </summary>
public class FlurryLogManager
{
	private static FlurryLogManager singletonInstance;
	/// <summary>
	/// Made on the first read of sharedManager and reused by every later call.
	/// </summary>
	public static FlurryLogManager sharedManager {
		get {
			if(singletonInstance == null) {
				singletonInstance = new FlurryLogManager();
			}
			return singletonInstance;
		}
	}
	
	/// <summary>
	/// Gates logEvent: any event logged before startFlurry, or after onStop until startFlurry is
	/// called again, is dropped without being written.
	/// </summary>
	private bool isStarted = false;
	
	public void startFlurry() {
		isStarted = true;
		CGLog.Normal("FLURRY: session started");
	}
	
	public void onStop() {
		isStarted = false;
		CGLog.Normal("FLURRY: session stopped");
	}
	
	public void logCoinBuyEvent(int _coin) {
		logEvent("CoinBuy", "coin = " + _coin.ToString());
	}
	
	public void logBuyM4Event(int _mapIndex) {
		logEvent("BuyM4", "map = " + _mapIndex.ToString());
	}
	
	public void logItemUseEvent(EItemType _type) {
		logEvent("ItemUse", "item = " + _type.ToString());
	}
	
	public void logDailyBonusEvent(int _count) {
		logEvent("DailyBonus", "count = " + _count.ToString());
	}
	
	public void logDailyBonusClearEvent(int _phase) {
		logEvent("DailyBonusClear", "phase = " + _phase.ToString());
	}
	
	public void logStaminaRefillEvent() {
		// With no parameter the written line is just the name followed by a trailing space.
		logEvent("StaminaRefill", string.Empty);
	}
	
	public void logTicketUnlockEvent(int _ticketNumber) {
		logEvent("TicketUnlock", "ticket = " + _ticketNumber.ToString());
	}
	
	/// <summary>
	/// Every log method comes through here; for example, logCoinBuyEvent(500) writes "FLURRY:
	/// CoinBuy coin = 500", but only while the session is started.
	/// </summary>
	private void logEvent(string _name, string _parameter) {
		if(!isStarted) {
			return;
		}
		CGLog.Normal("FLURRY: " + _name + " " + _parameter);
	}
}
