/*
 * Static Log always writes to CGLog, then appends the text to the first LogManager found in the
 * scene. It returns whether one was found.
 */
using UnityEngine;

public class LogManager : MonoBehaviour
{
    public UILabel logLabel;

    public static bool Log(string _s)
    {
        CGLog.Normal("IN LOGMANAGER : " + _s);
        LogManager lm = FindObjectOfType(typeof(LogManager)) as LogManager;
        if (lm != null)
        {
            lm.addStringForLogging(_s);
            return true;
        }
        CGLog.Warning("Attach LogManager if you want.");
        return false;
    }

    public void addStringForLogging(string _s)
    {
        string curLog = logLabel.text;
        curLog += "\n" + _s;
        logLabel.text = curLog;

        // The label is kept fully transparent after each append, so lines pile up without being
        // shown.
        logLabel.alpha = 0f;
    }

    void Start()
    {
        // Clears the label on Start, so text appended earlier in the frame is lost.
        logLabel.text = string.Empty;
    }
}
