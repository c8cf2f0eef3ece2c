/*
 * Mirrors Unity log output into an on-screen text panel: AddLogReceiver subscribes LogHandle to
 * Application.logMessageReceived, LogHandle passes errors and warnings to AddLineText as colored
 * rich-text lines, and LateUpdate keeps the scroll view at the bottom while the auto-scroll toggle
 * is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using biscuit.Scenario.UI;

public class DebugLogView : MonoBehaviour
{
    [SerializeField] Text logTextView;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Toggle autoScroll;

    /// <summary>
    /// Guards the subscription so repeated AddLogReceiver calls add the handler only once.
    /// </summary>
    private bool isInitialized;

    public void AddLogReceiver()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;

        Application.logMessageReceived += this.LogHandle;
    }

    public void RemoveLogReceiver()
    {
        if (isInitialized)
        {
            Application.logMessageReceived -= this.LogHandle;
        }
    }

    private void LogHandle(string condition, string stackTrace, LogType type)
    {
        // Only Error and Warning entries are shown; Log, Assert and Exception types fall through
        // the switch and are dropped.
        switch (type)
        {
            case LogType.Error:
                {
                    this.AddLineText(condition, "red");
                    break;
                }
            case LogType.Warning:
                {
                    this.AddLineText(condition, "yellow");
                    break;
                }
        }
    }

    public void ClearText()
    {
        logTextView.text = string.Empty;
    }

    public void AddLineText(string text, string color = "white")
    {
        // A separating newline is added only when text already exists, so the first entry does not
        // start with a blank line.
        if (logTextView.text != string.Empty)
        { logTextView.text += '\n'; }
        // Embedded newlines become a literal backslash-n so each entry stays on one line, e.g. a
        // warning "a\nb" becomes <color=yellow>a\nb</color>.
        string str = string.Format("<color={0}>{1}</color>", color, text.Replace("\n", "\\n"));
        logTextView.text += str;
    }

    void LateUpdate()
    {
        if (autoScroll.isOn)
        {
            // Zero is the bottom of the content, and doing this in LateUpdate runs after any lines
            // added earlier in the frame.
            scrollRect.verticalNormalizedPosition = 0;
        }
    }

    public void OnShow()
    {
        SetActive(true);
    }

    public void OnHidden()
    {
        SetActive(false);
    }

    public void SetActive(bool flg) {
        gameObject.SetActive(flg);
    }

}
