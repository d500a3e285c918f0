/*
 * Shows the player's level, an exp gauge and an "exp / max" label. It stays in sync by registering
 * as a UserDataManager receiver in Start and removing itself in OnDestroy. The exp label starts
 * hidden, and clicking toggles it.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour , IUserDataManager
{
    public UILabel levelLabel;
    public GaugeSprite gauge;

    public UILabel expLabel;

    void Start()
    {
        UserDataManager uDataMgr = UserDataManager.Instance;

        levelLabel.text = uDataMgr.currentLevel.ToString();

        // The fill is a fraction, for example 30 / 120 = 0.25. It is set without animation at
        // start and animated in expChanged.
        float startPercent = (float)uDataMgr.currentExp / (float)uDataMgr.currentMaxExp;
        gauge.setPercent( startPercent , false );

        UserDataManager.Instance.addMessageReceiver(this);

        expLabel.text = uDataMgr.currentExp.ToString() + " / " + uDataMgr.currentMaxExp.ToString();
        expLabel.alpha = 0f;
    }

    #region IUserDataManager implementation

    public void expChanged (int _curExp, int _maxExp, int _addedExp)
    {
        float percent = (float)_curExp / (float)_maxExp;
        gauge.setPercent(percent ,true);

        expLabel.text = _curExp.ToString() + " / " + _maxExp.ToString();
    }

    public void heartChanged (int _heart)
    {

    }

    public void moneyChanged (int _money)
    {

    }

    public void levelChanged (int _level)
    {
        levelLabel.text = _level.ToString();
    }

    void OnDestroy()
    {
        UserDataManager.Instance.removeMessageReceiver(this);
    }

    #endregion

    void OnClick()
    {
        // Flips the label between fully hidden and fully shown.
        float toAlpha = expLabel.alpha == 0f ? 1f : 0f;
        expLabel.alpha = toAlpha;
    }
}
