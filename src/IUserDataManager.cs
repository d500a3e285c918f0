/// <summary>
/// Listener of UserDataManager (UserDataManager.Instance.addMessageReceiver).
/// </summary>
public interface IUserDataManager
{
	void heartChanged(int _heart);
	void expChanged(int _curExp, int _maxExp, int _addedExp);
	void moneyChanged(int _money);
	void levelChanged(int _level);
}
