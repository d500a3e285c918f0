/*
 * A grid row of friend slots. InsertItem activates the slot at itemIndex and fills it, and any
 * slot it never reaches keeps its state.
 */
using UnityEngine;


public class InviteFriendsCell : MonoBehaviour
{
    public InviteFriendItem[]   innerItem       = null;

	void Start()
	{
	}
	
	void Update()
	{
	}

    public void InsertItem(Texture2D _photo_texture, string _photo_url, string _name, string _id, int itemIndex)
	{
        innerItem[itemIndex].gameObject.SetActive(true);
        innerItem[itemIndex].initItem(_photo_texture, _photo_url, _name, _id);
	}
}
