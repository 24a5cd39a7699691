namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// Maps a file extension to its media kind through the MIME table.
    /// </summary>
    public static class MediaTypeHelper
    {
        /// <summary>
        /// extension is without the dot and may be null; what the MIME table does not know is Unknown.
        /// </summary>
        public static MediaType MediaTypeByExtension(string extension)
        {
            string mimeType = MimeTypes.MimeTypeByExtension(extension);
            if (string.IsNullOrEmpty(mimeType))
                return MediaType.Unknown;
            if (mimeType.StartsWith("image/"))
                return MediaType.Image;
            if (mimeType.StartsWith("audio/"))
                return MediaType.Audio;
            if (mimeType.StartsWith("video/"))
                return MediaType.Video;
            if (mimeType.StartsWith("text/"))
                return MediaType.Text;
            return MediaType.Unknown;
        }
    }
}
