// Stand-in for the Flurry SDK: src only imports its namespace (no Flurry call is made), so the namespace holds nothing callers can use.
namespace Flurry
{
    internal static class FlurryNotUsed
    {
    }
}
