/*
 * Label that shows loading status posted through NotificationCenter. UpdateLoadingStatus posts the
 * same message and key that LoadingPanel.Status does, so a single post updates both.
 */
using UnityEngine;

public class LoadingStatusLabel : MonoBehaviour
{
    public UILabel label;

    // Use this for initialization
    void Start()
    {
        NotificationCenter.Instance.AddObserver(OnLoadingStatusUpdated, Message.LoadingStatusUpdated, null);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        if (NotificationCenter.Instance != null)
        {
            NotificationCenter.Instance.RemoveObserver(OnLoadingStatusUpdated);
        }
    }

    public static void UpdateLoadingStatus(string status)
    {
        Notification customNote = Pool<Notification>.Instantiate();
        customNote.message = Message.LoadingStatusUpdated;
        customNote.userInfo.Add("status", status);
        // NotificationCenter.Instance is used without a null check here, unlike in OnDestroy.
        NotificationCenter.Instance.PostNotification(customNote);
    }

    private void OnLoadingStatusUpdated(Notification notification)
    {
        string status = notification.userInfo["status"] as string;
        label.text = status;
    }
}
