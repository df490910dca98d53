/*
 * Shows queued messages one at a time in a single text, each for its duration in seconds, and then
 * hides the text. The static AddToastMessage goes through the last instance to wake; when there is
 * none, it only logs the message.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Short messages over the game, one after the other, each for its duration.
/// </summary>
public class ToastView : MonoBehaviour
{
    public static ToastView instance;

    [SerializeField]
    private TextMeshProUGUI text;

    private Queue<KeyValuePair<string, float>> messages = new Queue<KeyValuePair<string, float>>();
    private Coroutine showing;

    private void Awake()
    {
        instance = this;
        text.gameObject.SetActive(false);
    }

    public static void AddToastMessage(string message, float duration = 2f)
    {
        if (instance != null)
        {
            instance.AddToast(message, duration);
        }
        else
        {
            Debug.Log("[Toast] " + message);
        }
    }

    public void AddToast(string message, float duration = 2f)
    {
        Debug.Log("[Toast] " + message);
        messages.Enqueue(new KeyValuePair<string, float>(message, duration));
        // While the object is inactive, the message stays queued and no coroutine starts; the next
        // AddToast made while active then shows the whole backlog.
        if (showing == null && gameObject.activeInHierarchy)
        {
            showing = StartCoroutine(Show());
        }
    }

    private IEnumerator Show()
    {
        while (messages.Count > 0)
        {
            var message = messages.Dequeue();
            text.text = message.Key;
            text.gameObject.SetActive(true);
            yield return new WaitForSeconds(message.Value);
        }
        text.gameObject.SetActive(false);
        showing = null;
    }

    /// <summary>
    /// Unity stops the coroutine on disable, so showing is cleared here to let the next AddToast
    /// start a new one; queued messages are dropped.
    /// </summary>
    private void OnDisable()
    {
        showing = null;
        messages.Clear();
        text.gameObject.SetActive(false);
    }
}
