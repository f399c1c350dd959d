/// <summary>
/// Moments in the menus that GameEvents announces. The configuration keys its popup display rules
/// and frequency counters by these names.
/// </summary>
public enum GameEventType
{
    OnStartScreenClose,
    OnCloseShop,
    OnCloseLivesPopup,
    OnSharePostcard
}
