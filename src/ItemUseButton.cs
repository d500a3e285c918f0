/*
 * Clicking this button asks GameManager to mark its configured itemType as ready.
 */
using UnityEngine;

public class ItemUseButton : MonoBehaviour
{
    public EItemType itemType;

    void OnClick()
    {
        GameManager.Instance.readyItem(itemType);
    }
}
