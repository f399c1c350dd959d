namespace Facebook.Unity
{
    /// <summary>
    /// Interface for results from get deep link API.
    /// </summary>
    public interface IGetDeepLinkResult : IResult
    {
        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        string DeepLink { get; }

    }
}
