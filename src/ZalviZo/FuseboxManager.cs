/*
 * Declares an empty singleton with nothing beyond what Singleton provides.
 */
namespace ZalviZo
{
    public class FuseboxManager : Singleton<FuseboxManager>
    {

    }

}
