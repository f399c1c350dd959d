/// <summary>
/// A player model that SaveData writes to and reads from its local JSON file.
/// </summary>
public interface ISaveableModel
{
    /// <summary>
    /// Called once the model has been read, from its local file (isLocalOnly true) or from the
    /// server after a sync (false), to bring older data up to date.
    /// </summary>
    void OnPostLoad(bool isLocalOnly);

    /// <summary>
    /// Called before the model is written, to refresh the values kept only for saving (version
    /// number, packed data, access rights).
    /// </summary>
    void UpdateLocalProperties();
}
