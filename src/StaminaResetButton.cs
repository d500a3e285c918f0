/*
 * On an NGUI click, resets the player's heart data through UserDataManager.
 */
using UnityEngine;

public class StaminaResetButton : MonoBehaviour
{
    void OnClick()
    {
        UserDataManager.Instance.resetHeartData();
    }
}
