// Stand-in for the Kamcord SDK: src only imports its namespace (KamcordInit and PauseKamcordLifetime make no Kamcord call), so the namespace holds nothing callers can use.
namespace KamcordUnity
{
    internal static class KamcordNotUsed
    {
    }
}
