/*
 * Confirms that an episode was unlocked. Setting ticketData writes the localized "unlocked"
 * message with the chapter number, and opening the popup plays the unlock sound. Pressing OK saves
 * the map through SaveStageNumber, notifies the map plate and closes the popup.
 */
using UnityEngine;

public class TicketUnlockedPopup : PopupNormalBig 
{
    public UILabel episodeLabel;
    
    private string originEpisodeString;

    private TicketData mTicketData = null;

	public TicketData ticketData
    {
        set
        {
            mTicketData = value;
            
            MapData mapData = GameDataManager.Instance.getMapData(mTicketData.mapID);
            int chapter = mapData.GetChapterNumber();
            // The chapter number replaces "##" in the localized text.
            string common1 = Localization.Get("ticket_unlocked").Replace("##", chapter.ToString());
            string common2 = Localization.Get("ticket_applause");
            string resultString = common1 + "\n" + common2;
            episodeLabel.text = resultString ;

            int chapterNumber = chapter;
            if (chapter > 9)
            {
                chapterNumber = Random.Range(2, 9);
            }
        }
    }
    protected override void initPopup()
    {
        base.initPopup();
        originEpisodeString = episodeLabel.text;

		MapSceneSound.Play.playSound(EMapSceneSound.MapUnlock);
    }
    
    private void okButtonClicked()
    {
        // Stores the unlocked map's ID through SaveStageNumber, then lets the draggable map plate
        // react to the unlock if one exists in the scene.
        GameDataManager.Instance.SaveStageNumber(mTicketData.mapID, false);

        MapPlateDraggable draggable = (MapPlateDraggable)FindObjectOfType(typeof(MapPlateDraggable));
        if (draggable != null)
            draggable.ticketUnlocked();

        string description = "TicketUnlock_" + mTicketData.mapID.ToString();
        
        EventLogManager.sharedManager.saveEvent(EEventType.TicketUnlock, mTicketData.mapID.ToString(), 1);

        moveOut(true);
    }
}
