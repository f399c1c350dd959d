using ZalviZo;

/// <summary>
/// Worldwide running totals of the time-limited events (e.g. pieces of a kind cleared by every
/// player), which the server publishes in the app's Parse Config under each totaliser's name. A
/// totaliser the config does not hold, or holds as something other than a whole number, reads as 0.
/// </summary>
public class TotaliserManager : Singleton<TotaliserManager>
{
    public long GetTotaliserValue(string totaliserName)
    {
        long value = 0;
        if (!string.IsNullOrEmpty(totaliserName) && ParseConfigManager.Instance != null)
        {
            ParseConfigManager.Instance.TryGetConfigValue<long>(totaliserName, ref value);
        }
        return value;
    }
}
