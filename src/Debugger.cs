/*
 * Appends each Unity log message as a line to a text panel while enabled, even when the panel's
 * GameObject is hidden.
 */
using TMPro;
using UnityEngine;

public class Debugger : MonoBehaviour
{
    [SerializeField]
    private GameObject go;

    [SerializeField]
    private TextMeshProUGUI text;

    public bool IsVisible {
        get { return go.activeSelf; }
        set { go.SetActive (value); }
    }

    private void OnEnable()
    {
        // Unsubscribing first prevents a duplicate subscription, which would append each message
        // twice.
        Application.logMessageReceived -= HandleLog;
        Application.logMessageReceived += HandleLog;
        IsVisible = false;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog (string message, string stackTrace, LogType type)
    {
        text.text += message + "\n";
    }

}
