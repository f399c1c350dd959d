using UnityEngine;
using System.Collections;

public class MessageData
{
    /// <summary>
    /// A consume coroutine replaces the default consume; when it is null, Message consumes the data
    /// directly.
    /// </summary>
    public System.Func<MessageData, IEnumerator> OnMessageConsume;           // Called only when tapping on accept button
    public System.Action<Message> OnMessageShown;  // This is only called when prefab val is set

    /// <summary>
    /// While true, Setup shows the accept button disabled and taps on it are ignored.
    /// </summary>
    public bool MessageBusy;

    public GameObject MessagePrefab;    // Used by the Message component.
}
