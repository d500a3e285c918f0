/*
 * Scene singleton that shows or hides a loading panel, shows status text and opens error popups.
 * Its static wrappers do nothing when no instance exists. Status text goes through
 * NotificationCenter: UpdateStatus posts LoadingStatusUpdated with a "status" entry, and this
 * instance's observer, added in Start and removed in OnDestroy, writes it to labelStatus.
 */
using UnityEngine;

public class LoadingPanel : SceneSingleton<LoadingPanel>
{
    public GameObject panelObject;

    public UILabel labelStatus;

    public GameAlertPopup alertPopupSample;

    // Use this for initialization
    void Start()
    {
        NotificationCenter.Instance.AddObserver(OnLoadingStatusUpdated, Message.LoadingStatusUpdated, null);
    }

    void OnDestroy()
    {
        if (NotificationCenter.Instance != null)
        {
            NotificationCenter.Instance.RemoveObserver(OnLoadingStatusUpdated);
        }
    }

    void Update()
    {
    }

    public static void ErrorPopup(string title, string message)
    {
        if (LoadingPanel.Instance != null)
        {
            LoadingPanel.Instance.showErrorPopup(title, message);
        }
    }

    public static void Status(string status)
    {
        if (LoadingPanel.Instance != null)
        {
            LoadingPanel.Instance.UpdateStatus(status);
        }
    }

    public static void Show()
    {
        if (LoadingPanel.Instance != null)
        {
            LoadingPanel.Instance.StartLoading();
        }
    }

    public static void Hide()
    {
        if (LoadingPanel.Instance != null)
        {
            LoadingPanel.Instance.EndLoading();
        }
    }

    private void StartLoading()
    {
        // A missing panelObject makes Show a no-op, and an already active panel is left alone.
        if (panelObject && !panelObject.activeSelf)
        {
            panelObject.SetActive(true);
        }
    }

    private void EndLoading()
    {
        if (panelObject && panelObject.activeSelf)
        {
            panelObject.SetActive(false);
        }
    }

    private void UpdateStatus(string status)
    {
        // The notification comes from a pool. Readers look up the "status" key, so the key names
        // must match.
        Notification customNote = Pool<Notification>.Instantiate();
        customNote.message = Message.LoadingStatusUpdated;
        customNote.userInfo.Add("status", status);
        NotificationCenter.Instance.PostNotification(customNote);
    }

    private void OnLoadingStatusUpdated(Notification notification)
    {
        // The "as" cast yields null if the value is not a string, which leaves the label text
        // null.
        string status = notification.userInfo["status"] as string;

        if (labelStatus != null)
        {
            labelStatus.text = status;
        }
    }

    private void showErrorPopup(string title, string message)
    {
        if (alertPopupSample == null)
            return;

        // Error popups are parented under the panel found by UIPanelFinder, and nothing happens
        // without alertPopupSample.
        GameObject popupObject = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, alertPopupSample.gameObject);
        GameAlertPopup popup = popupObject.GetComponent<GameAlertPopup>();
        if (popup != null)
        {
            popup.setTitle(title);

            popup.setMessage(message);

            popup.ShowCharacter(true);
        }
    }
}
