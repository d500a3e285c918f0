/*
 * Keeps one list of Buddy entries that lasts across scene loads, with add, update, lookup, removal
 * by source, and in-place sorting. Awake keeps a single instance alive. The entry flagged isMe is
 * treated as the local player: Me returns it, and the add methods check it before adding another.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuddyManager : SceneSingleton <BuddyManager> 
{
    private List<Buddy> _listBuddy = null;

    public enum SortType
    {
        Type_Score = 0,
        Type_Stage,
    }

    public BuddyManager()
        : base()
    {
        // Created in the constructor, so the list exists before Awake runs.
        _listBuddy = new List<Buddy>();
    }
    void Awake()
    {
        BuddyManager[] holders = FindObjectsOfType<BuddyManager>();
        // A second instance finds the first one already alive and destroys its own GameObject.
        if (1 < holders.Length)
        {
            Destroy(this.gameObject);
            return;
        }

        this.gameObject.name = this.GetType().ToString();
        // Applied to the component's GameObject, so the manager survives scene changes.
        DontDestroyOnLoad(this);
    }
 
    public void sort(BuddyManager.SortType type)
    {
        if (type == BuddyManager.SortType.Type_Score)
        {
            // The comparers come from IBuddySort and reorder the shared list in place, so
            // index-based getBuddy results change after a sort.
            _listBuddy.Sort(new IBuddySort.Sort_Buddy_Score());
        }
        else if (type == BuddyManager.SortType.Type_Stage)
        {
            _listBuddy.Sort(new IBuddySort.Sort_Buddy_Stage());
        }
    }

    // also update if exists.
    public void addBuddy(Buddy.BuddyType buddy_type, string id, string name, string photo_url, int total_star_count, int stage, bool isMe, double last_send_dt)
    {
        if (_listBuddy == null)
            return;

        // Only the local player's entry is updated in place. That update resets the texture to
        // null and the last-send value to zero. Any other call appends a new entry, even if the id
        // is already listed.
        if (isMe)
        {
            Buddy aMe = Me();
            if (aMe != null)
            {                
                aMe.id = id;
                aMe.name = name;
                aMe.photo_url = photo_url;
                aMe.photo_texture = null;
                aMe.total_star_count = total_star_count;
                aMe.stage = stage;   
                aMe.isMe = isMe;
                aMe.last_send_dt = 0.0f;
                return;
            }        
        }

        Buddy aPerson = new Buddy(buddy_type, id, name, photo_url, null, total_star_count, stage, isMe, last_send_dt);
        if (aPerson != null) {
            _listBuddy.Add(aPerson);
        }          
    }

    public void addBuddyForGameCenter(Buddy.BuddyType buddy_type, string id, string name, Texture2D photo_texture, int total_star_count, int stage, bool isMe)
    {
        if (_listBuddy == null)
            return;

        if (isMe)
        {
            Debug.Log("##### addBuddyForGameCenter ::: ME !!!!!! #########");
            Buddy aMe = Me();
            // A local player entry already present, from either source, wins over the Game Center
            // one.
            if (aMe != null)
            {
                Debug.Log("##### addBuddyForGameCenter ::: but already facebook me is exist. return!!!! #########");
                return;
            }
        }

        Buddy aPerson = new Buddy(buddy_type, id, name, string.Empty, photo_texture, total_star_count, stage, isMe, 0.0f);
        if (aPerson != null) {
            _listBuddy.Add(aPerson);
        }          
    }

    public void updateBuddy(string id, string name, Texture2D photo_texture, string photo_url, int total_star_count)
    {
        if (_listBuddy == null)
            return;
     
        Buddy aPerson = findBuddy(id);
        if (aPerson != null) {

            // Empty strings, a null texture and a star count of zero or below leave the old value
            // unchanged. name and photo_url must not be null because their Length is read.
            if (name.Length > 0)
                aPerson.name = name;

            if (photo_url.Length > 0)
                aPerson.photo_url = photo_url;

            if (photo_texture != null)
                aPerson.photo_texture = photo_texture;

            if (total_star_count > 0)
                aPerson.total_star_count = total_star_count;      
        }
    }

    public int buddyCount { get { if (_listBuddy == null) return 0; return _listBuddy.Count; } }

    public Buddy getBuddy(int index)
    {
        if (_listBuddy == null)
            return null;

        // An index at or past the count returns null instead of throwing.
        if (buddyCount <= index)
            return null;

        return _listBuddy[index];  
    }

    public Buddy findBuddy(string id)
    {
        // Linear scan that returns the first entry whose id matches.
        foreach (Buddy aPerson in _listBuddy) {
            if (aPerson.id.Equals(id))
            {
                return aPerson;
            }
        }

        return null;
    }

    public void removeBuddys(Buddy.BuddyType buddy_type)
    {
        // Matches are collected first because removing from _listBuddy while a foreach walks it
        // would throw.
        List<Buddy> listRemove = new List<Buddy>();
        foreach (Buddy aPerson in _listBuddy) {
            if (aPerson.buddy_type == buddy_type) {
                listRemove.Add(aPerson);
            }
        }

        if (listRemove.Count > 0) {
            foreach (Buddy aPerson in listRemove) {
                _listBuddy.Remove(aPerson);
            }

            listRemove.Clear();
        }
    }

    public Buddy Me()
    {
        foreach (Buddy aPerson in _listBuddy) {
            if (aPerson.isMe) { 
                return aPerson;
            }
        }

        return null;
    }

}
