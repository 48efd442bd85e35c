namespace MelriLor.Advertising
{
    /// <summary>
    /// The answer to a request to cache an ad: already cached, being fetched, or none to be had.
    /// </summary>
    public enum CacheAdResponse
    {
        AlreadyCached,
        Requested,
        Unavailable
    }
}
