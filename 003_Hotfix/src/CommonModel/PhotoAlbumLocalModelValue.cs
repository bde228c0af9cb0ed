namespace CommonModel
{
    /// <summary>
    /// One local photo or video as the album's photoCache.json keeps it.
    /// </summary>
    public class PhotoAlbumLocalModelValue
    {
        public string path;
        public string curtendPosition;
        public long duration;
    }
}
