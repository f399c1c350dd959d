using UnityEngine;

/// <summary>
/// Where the player's dismissed server messages are recorded, so that ParseMessageManager leaves
/// them out of later refreshes. A scene holds one subclass, which decides where the record is kept.
/// </summary>
public abstract class ParseMessageList : MonoBehaviour
{
    /// <summary>
    /// Records the message as dismissed; false when it could not be recorded.
    /// </summary>
    public abstract bool AddMessageToList(ParseMessage pm);

    public abstract bool ContainsMessage(ParseMessage pm);
}
