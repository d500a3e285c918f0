/*
 * Clicking resets the player's level and exp through UserDataManager.
 */
using UnityEngine;

public class LevelResetButton : MonoBehaviour
{

    void OnClick()
    {
        UserDataManager.Instance.resetLevelExp();
    }
}
