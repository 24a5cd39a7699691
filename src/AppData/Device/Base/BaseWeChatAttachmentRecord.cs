/*
 * Holds one message attachment and works out where it lives on the device. From records the local
 * file and thumbnail paths, plus the size and types taken from the local file's extension. It then
 * calls GetAttachmentInfo, which builds device paths of the form Documents/accdir/class/MD5 of
 * chatid/name from the message type and localid. Message types that carry no attachment return
 * early and leave the device paths unset.
 */
using System.Text;
using System.IO;
using ZALRELIN.AppData.Common;
using ZALRELIN.AppData.Device.Base;

namespace ZALRELIN.AppData.Device.Base
{
    public class BaseWeChatAttachmentRecord : DataRecord
    {
        public int id;
        /// <summary>
        /// Device-side paths built by GetAttachmentInfo, relative to the Documents folder.
        /// </summary>
        public string devfilepath;
        public string devthumbpath;

        /// <summary>
        /// Local copies of the file and thumbnail, with invalid file name characters replaced by
        /// spaces.
        /// </summary>
        public string localpath;
        public string localthumb;
        public string extension;

        public string fileName;
        public long fileSize;
        public string mimeType;

        public MediaType mediaType;
        public bool isdeleted;
        public BaseWeChatAttachmentRecord()
        { }

        public void GetAttachmentInfo(string accdir, string chatid, int localid, WeChatAttachmentType msgtype, string extension)
        {
            // Text, red packet, location, notice and public news messages carry no file, so
            // nothing is built for them.
            switch (msgtype)
            {
                case WeChatAttachmentType.Normal:
                case WeChatAttachmentType.RedPack:
                case WeChatAttachmentType.Location:
                case WeChatAttachmentType.Notice:
                case WeChatAttachmentType.PublicNews:
                    return;
                default:
                    break;
            }

            string thumbSuffix = string.Empty;
            string attachClass = string.Empty;

            var chatidMd5 = HashHelper.ComputeMD5(chatid, Encoding.UTF8, false); //used md5 of  chatid as subdir
            switch (msgtype)
            {
                // E.g. an Image with localid 42 gives 42.pic and thumbnail 42.pic_thum under the
                // Img folder.
                case WeChatAttachmentType.Image:
                    fileName = localid.ToString() + ".pic";
                    thumbSuffix = localid.ToString() + ".pic_thum";
                    attachClass = "Img";
                    break;
                case WeChatAttachmentType.Video:
                    fileName = localid.ToString() + ".mp4";
                    thumbSuffix = localid.ToString() + ".video_thum";
                    attachClass = "Video";
                    break;
                // Audio gets no thumbnail path.
                case WeChatAttachmentType.Audio:
                    fileName = localid.ToString() + ".aud";
                    attachClass = "Audio";
                    break;
                case WeChatAttachmentType.File:
                    // The extension passed in is used as is. If it is empty, the name ends in a
                    // bare dot, e.g. 42.
                    fileName = localid.ToString() + "." + extension;
                    thumbSuffix = localid.ToString() + ".pic_thum";
                    attachClass = "OpenData";
                    break;
                // Other types get only a thumbnail path, and only when From already set
                // localthumb. fileName is left as From set it, if it was set at all.
                default:
                    {
                        if (!string.IsNullOrEmpty(localthumb))
                        {
                            thumbSuffix = localid.ToString() + ".pic_thum";
                            attachClass = "OpenData";
                        }
                    }
                    break;
            }
            // The file name alone decides whether a device path and types are computed. Without
            // one, mediaType is set to Unknown.
            if (!string.IsNullOrEmpty(fileName))
            {               
                this.devfilepath = UnixPath.Combine("Documents", accdir, attachClass, chatidMd5, fileName);
            }
            if (!string.IsNullOrEmpty(thumbSuffix))
            {

                this.devthumbpath = UnixPath.Combine("Documents", accdir, attachClass, chatidMd5, thumbSuffix);
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // Extension, media and MIME type are taken from the device path's extension,
                    // which overrides the extension passed in. A lookup failure is ignored and
                    // leaves the earlier values in place.
                    this.extension = UnixPath.GetExtensionWithoutDot(this.devfilepath);
                    this.mediaType = MediaTypeHelper.MediaTypeByExtension(this.extension);
                    this.mimeType = MimeTypes.MimeTypeByExtension(this.extension);
                }
                catch
                {
                }
            }
            else
            {
                this.mediaType = MediaType.Unknown;
            }

        }
        public void From(string accdir, string chatid, int localid, WeChatAttachmentType msgtype, string filepath, string thumbpath)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                // The name, extension and types come from the local path first.
                this.fileName = UnixPath.GetFileName(filepath);
                this.localpath = UnixPath.ReplaceFileNameInvalidChars(filepath, ' ');
                this.extension = UnixPath.GetExtensionWithoutDot(this.localpath);
                this.mimeType = (MimeTypes.MimeTypeByExtension(this.extension));
                this.mediaType = MediaTypeHelper.MediaTypeByExtension(extension);
                // The size is recorded only if the local file exists. Otherwise fileSize stays 0.
                if (File.Exists(this.localpath))
                {
                    var fi = new FileInfo(this.localpath);
                    this.fileSize = fi.Length;
                }
            }
            if (!string.IsNullOrEmpty(thumbpath))
            {
                this.localthumb = UnixPath.ReplaceFileNameInvalidChars(thumbpath, ' ');
            }
            // This runs after the local fields are set. For image, video, audio and file messages,
            // it overwrites fileName, extension and the types with the device-side values.
            GetAttachmentInfo(accdir, chatid, localid, msgtype, this.extension);
        }

    }
}
