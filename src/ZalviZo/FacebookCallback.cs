namespace ZalviZo
{
    /// <summary>
    /// Told whether a Facebook post succeeded.
    /// </summary>
    public delegate void FacebookCallback(bool success);
}
