/*
 * Coordinates stage selection on the map screen. A stage button passes in its MapData, the game is
 * readied through GameManager, start and rank popups are built under the item panel, and the map
 * plate gets gameReady. Closing goes through startButtonMoveOut, which moves the start popup out,
 * calls gameResume on the plate and, when the scene is ending, starts the game and loads the game
 * scene. The plate reference is found once in Start, so selection calls must come after it. The
 * stamina popup toggle uses the same gameReady/gameResume pairing with the plate.
 */
using UnityEngine;

public class MapSceneManager : MonoBehaviour
{
    float moveTime;
    MapData currentMapData;
    MapPlateDraggable plate;
	
    /* StaminaPopup */
    StaminaPopup staminaPopup;

    public LevelUpPopup lPopupSample;
    private LevelUpPopup lvUpPopup;

    public GameStartPopup popupSample;
    private GameStartPopup startPopup;

    public UIPanel itemUIPanel;

    public StageRankPopup stageRankPopupSample;
    private StageRankPopup stageRankPopup;
	// Use this for initialization
	void Start () {
        moveTime = 0.34f;
        plate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
	}
    public void mapSceneSelected(MapData _m)
    {
        currentMapData = _m;
        makeStartPopup();
        makeStageRankPopup();

        plate.gameReady();
    }
    void makeStartPopup()
    {
        EGameEntranceType entranceType = EGameEntranceType.LatestStageOnMap;
        // A stage below the furthest reached opens as already cleared; e.g. index 4 with
        // MaxReachedStageNumber 6 gives AlreadyCleared, while index 6 stays LatestStageOnMap.
        if (currentMapData.GetIndex() < GameDataManager.Instance.MaxReachedStageNumber)
        {
            entranceType = EGameEntranceType.AlreadyCleared;
        }
        GameManager.Instance.readyGame(currentMapData.GetChapterNumber(), currentMapData.GetLevel(), entranceType, false);

        // Only one start popup is built; selecting again while it exists reuses it without calling
        // setMapData with the new stage.
        if (startPopup == null)
        {
            GameObject popupObject = NGUITools.AddChild(itemUIPanel.gameObject, popupSample.gameObject);
            this.startPopup = popupObject.GetComponent<GameStartPopup>();
            if (this.startPopup != null) {
                this.startPopup.setMapData(currentMapData);
            }
        }
    }
    void makeStageRankPopup()
    {
        if (this.stageRankPopup == null)
        {
            // popupMain is set on the sample before it is added as a child, so this must run after
            // makeStartPopup; the rank popup is also built only once.
            stageRankPopupSample.popupMain = this.startPopup;
            GameObject popupObject = NGUITools.AddChild(itemUIPanel.gameObject, stageRankPopupSample.gameObject);
            this.stageRankPopup = popupObject.GetComponent<StageRankPopup>();
            if (this.stageRankPopup != null) {
                this.stageRankPopup.setStageIndex(currentMapData.GetIndex(), true);
            }
        }
    }

    public void mapSceneUnselected()
    {
        currentMapData = null;
        startButtonMoveOut(false);
    }

    /// <summary>
    /// Passing true also starts the game and loads the "game" scene after the popup leaves;
    /// mapSceneUnselected passes false.
    /// </summary>
    public void startButtonMoveOut(bool _isSceneEnd)
    {
        if (this.startPopup != null)
        {
            this.startPopup.moveOut(true);
            this.startPopup = null;
        }

        plate.gameResume();

        if (_isSceneEnd)
        {
            moveScene();
        }
    }
    public void gameStarted()
    {
        plate.gameReady();
    }

    void moveScene()
    {
        GameManager.Instance.startGame();
        SceneTransformManager.moveScene("game");
    }

    void startBGOutEnded()
    {
        plate.gameResume();
    }

    public void setEnergyPopupVisible(bool _value)
    {
        // Acts only on a change of state: showing when no popup exists, hiding when one does; a
        // repeated call with the same value only updates the heart display flag below.
        if (_value && this.staminaPopup == null)
        {
            staminaPopupAppear();

            plate.gameReady();
        }
        else if (!_value && this.staminaPopup != null)
        {
            plate.gameResume();

            this.staminaPopup.moveOut(true);
            this.staminaPopup = null;
        }

        HeartManager heartManager = GameObject.FindObjectOfType(typeof(HeartManager)) as HeartManager;
        if (heartManager != null)
        {
            heartManager.isShowing = _value;
        }
    }
    void staminaPopupAppear()
    {
        if (this.staminaPopup != null)
        {
            return;
        }

        this.staminaPopup = StaminaPopup.MakeStaminaPopup();
    }
}
